/*
 * Wraps WPF canvas events, event positions, child collections and brush-mode checks as F# function
 * values, so TextSurface logic can subscribe to them, filter them and act on them. Adder and
 * remover pairs attach and detach MouseLeftButtonDown and MouseMove handlers on the commit and
 * preview canvases. Factory classes turn curried F# callbacks into WPF delegates, and small
 * predicates test button state, element identity and brush mode. The text-mode handler reads
 * shared BehaviorSubjects for mode, size and colour, and moves the live text box. That box's Tag
 * holds the TextItem that a later commit reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using static ViewModel.ViewModel;

using Color = ViewModel.ViewModel.Color;
using WindowsPoint = System.Windows.Point;

public static partial class TextSurface
{
    internal sealed partial class CommitCanvasMouseButtonSubscribe : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        /// <summary>
        /// Keeps the canvas whose MouseLeftButtonDown event Invoke attaches to;
        /// CommitMouseDownRemover detaches from the same event.
        /// </summary>
        [DebuggerNonUserCode]
        internal CommitCanvasMouseButtonSubscribe(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }

        /// <summary>
        /// Returns null because F# represents the unit value as null; the handler stays attached
        /// until the identical delegate instance goes to CommitMouseDownRemover.
        /// </summary>
        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            this.commitCanvas.MouseLeftButtonDown += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal sealed class CommitMouseDownRemover : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public Canvas commitCanvas;

        [DebuggerNonUserCode]
        internal CommitMouseDownRemover(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            // Removal matches by delegate equality, which compares target object and method. A
            // second wrapper built around the same callback is therefore a different delegate, and
            // removing it leaves the original handler attached.
            this.commitCanvas.MouseLeftButtonDown -= eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal sealed class MouseButtonHandlerWrapper
    {
        /// <summary>
        /// The curried callback takes the sender first and then the event args.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

        public MouseButtonHandlerWrapper(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object delegateArg0, MouseButtonEventArgs delegateArg1)
        {
            // InvokeFast passes both arguments in one call when the callback supports it, instead
            // of applying the sender and then invoking the returned function with the args.
            FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
        }
    }

    [Serializable]
    internal sealed class MouseButtonHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler>
    {
        [DebuggerNonUserCode]
        internal MouseButtonHandlerFactory()
        {
        }

        public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
        {
            // Each call builds a new wrapper and so a new delegate; callers must keep the returned
            // delegate if they want to detach it later.
            return new MouseButtonEventHandler(new TextSurface.MouseButtonHandlerWrapper(callback).Invoke);
        }
    }

    [Serializable]
    internal sealed class CommitCanvasButtonPosition : FSharpFunc<MouseButtonEventArgs, WindowsPoint>
    {
        public Canvas commitCanvas;

        [DebuggerNonUserCode]
        internal CommitCanvasButtonPosition(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }

        public override WindowsPoint Invoke(MouseButtonEventArgs args)
        {
            // GetPosition gives coordinates relative to the commit canvas's top-left corner, not
            // the window. For example, a click 10 pixels right of the canvas edge gives X = 10
            // wherever the canvas sits.
            return args.GetPosition(this.commitCanvas);
        }
    }

    [Serializable]
    internal sealed class CommitCanvasMousePosition : FSharpFunc<MouseEventArgs, WindowsPoint>
    {
        public Canvas commitCanvas;

        [DebuggerNonUserCode]
        internal CommitCanvasMousePosition(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }

        public override WindowsPoint Invoke(MouseEventArgs args)
        {
            // Same mapping as CommitCanvasButtonPosition but for move events, so press and move
            // points share one coordinate space.
            return args.GetPosition(this.commitCanvas);
        }
    }

    [Serializable]
    internal sealed class CommitMouseMoveAdder : FSharpFunc<MouseEventHandler, Unit>
    {
        public Canvas commitCanvas;

        [DebuggerNonUserCode]
        internal CommitMouseMoveAdder(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            // Counterpart of CommitMouseMoveRemover, which needs this exact delegate to undo the
            // subscription.
            this.commitCanvas.MouseMove += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal sealed class CommitMouseMoveRemover : FSharpFunc<MouseEventHandler, Unit>
    {
        public Canvas commitCanvas;

        [DebuggerNonUserCode]
        internal CommitMouseMoveRemover(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            this.commitCanvas.MouseMove -= eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal sealed class MouseMoveHandlerWrapper
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

        public MouseMoveHandlerWrapper(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object delegateArg0, MouseEventArgs delegateArg1)
        {
            // Same two-argument forwarding as MouseButtonHandlerWrapper, typed for MouseEventArgs.
            FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
        }
    }

    [Serializable]
    internal sealed class MouseMoveHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
    {
        [DebuggerNonUserCode]
        internal MouseMoveHandlerFactory()
        {
        }

        public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            // As with the button factory, every call yields a distinct delegate.
            return new MouseEventHandler(new TextSurface.MouseMoveHandlerWrapper(callback).Invoke);
        }
    }

    [Serializable]
    internal sealed class IsLeftButtonPressed : FSharpFunc<MouseEventArgs, bool>
    {
        [DebuggerNonUserCode]
        internal IsLeftButtonPressed()
        {
        }

        public override bool Invoke(MouseEventArgs args)
        {
            // Reads the button state carried by this move event: a move with the left button held
            // returns true, and a plain hover returns false.
            return args.LeftButton == MouseButtonState.Pressed;
        }
    }

    [Serializable]
    internal sealed class AddToElementCollection : FSharpFunc<UIElement, int>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public UIElementCollection objectArg;

        [DebuggerNonUserCode]
        internal AddToElementCollection(UIElementCollection objectArg)
        {
            this.objectArg = objectArg;
        }

        public override int Invoke(UIElement element)
        {
            // UIElementCollection.Add appends and returns the new element's index, so later
            // elements draw above earlier ones of equal ZIndex.
            return this.objectArg.Add(element);
        }
    }

    [Serializable]
    internal sealed class InvokeAndDiscard : FSharpFunc<UIElement, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<UIElement, int> func1;

        [DebuggerNonUserCode]
        internal InvokeAndDiscard(FSharpFunc<UIElement, int> func1)
        {
            this.func1 = func1;
        }

        public override Unit Invoke(UIElement x)
        {
            // The int from the wrapped function is dropped so this fits where a unit-returning
            // action is expected, such as adding each element of a sequence.
            this.func1.Invoke(x);
            return null;
        }
    }

    [Serializable]
    internal sealed class ElementEquals : FSharpFunc<UIElement, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public UIElement x;

        [DebuggerNonUserCode]
        internal ElementEquals(UIElement x)
        {
            this.x = x;
        }

        public override bool Invoke(UIElement y)
        {
            // GenericEqualityIntrinsic falls back to the element's Equals, which for WPF elements
            // compares references, so only the captured instance matches.
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<UIElement>(this.x, y);
        }
    }

    [Serializable]
    internal sealed class NegatedElementPredicate : FSharpFunc<UIElement, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<UIElement, bool> func1;

        [DebuggerNonUserCode]
        internal NegatedElementPredicate(FSharpFunc<UIElement, bool> func1)
        {
            this.func1 = func1;
        }

        public override bool Invoke(UIElement x)
        {
            // Wrapping an ElementEquals gives a predicate that is true for every element except
            // the captured one, suitable for filtering that element out.
            return !this.func1.Invoke(x);
        }
    }

    [Serializable]
    internal sealed class ElementEqualsAlt : FSharpFunc<UIElement, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public UIElement x;

        [DebuggerNonUserCode]
        internal ElementEqualsAlt(UIElement x)
        {
            this.x = x;
        }

        public override bool Invoke(UIElement y)
        {
            // Same identity test as ElementEquals.
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<UIElement>(this.x, y);
        }
    }

    [Serializable]
    internal sealed class NegatedElementPredicateAlt : FSharpFunc<UIElement, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<UIElement, bool> func1;

        [DebuggerNonUserCode]
        internal NegatedElementPredicateAlt(FSharpFunc<UIElement, bool> func1)
        {
            this.func1 = func1;
        }

        public override bool Invoke(UIElement x)
        {
            // Same negation as NegatedElementPredicate.
            return !this.func1.Invoke(x);
        }
    }

    [Serializable]
    internal sealed class OnTextModeToggled : FSharpFunc<bool, Unit>
    {
        public BehaviorSubject<Color> penColor;
        public FSharpFunc<UIElement[], Unit> addNewUndoState;
        public Canvas commitCanvas;
        public TextBox liveTextTextBox;
        public Grid liveTextGrid;
        public TextBlock hackTextBlock;

        [DebuggerNonUserCode]
        internal OnTextModeToggled(BehaviorSubject<Color> penColor, FSharpFunc<UIElement[], Unit> addNewUndoState, Canvas commitCanvas, TextBox liveTextTextBox, Grid liveTextGrid, TextBlock hackTextBlock)
        {
            this.penColor = penColor;
            this.addNewUndoState = addNewUndoState;
            this.commitCanvas = commitCanvas;
            this.liveTextTextBox = liveTextTextBox;
            this.liveTextGrid = liveTextGrid;
            this.hackTextBlock = hackTextBlock;
        }

        public override Unit Invoke(bool x)
        {
            // The toggled value is ignored, so any toggle commits whatever live text is pending
            // with the current pen colour and undo callback. The trailing null fills
            // CommitLiveText's last parameter.
            TextSurface.CommitLiveText(this.penColor, this.addNewUndoState, this.commitCanvas, this.liveTextTextBox, this.liveTextGrid, this.hackTextBlock, null);
            return null;
        }
    }

    [Serializable]
    internal sealed class NegateBool : FSharpFunc<bool, bool>
    {
        [DebuggerNonUserCode]
        internal NegateBool()
        {
        }

        public override bool Invoke(bool value)
        {
            return !value;
        }
    }

    [Serializable]
    internal sealed class PreviewMouseDownAdder : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public Canvas previewCanvas;

        [DebuggerNonUserCode]
        internal PreviewMouseDownAdder(Canvas previewCanvas)
        {
            this.previewCanvas = previewCanvas;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            // Subscribes on the preview canvas rather than the commit canvas;
            // PreviewMouseDownRemover must receive the same delegate to undo it.
            this.previewCanvas.MouseLeftButtonDown += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal sealed class PreviewMouseDownRemover : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public Canvas previewCanvas;

        [DebuggerNonUserCode]
        internal PreviewMouseDownRemover(Canvas previewCanvas)
        {
            this.previewCanvas = previewCanvas;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            this.previewCanvas.MouseLeftButtonDown -= eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal sealed class MouseButtonHandlerWrapperAlt
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

        public MouseButtonHandlerWrapperAlt(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object delegateArg0, MouseButtonEventArgs delegateArg1)
        {
            // Same forwarding as MouseButtonHandlerWrapper, used with the preview-canvas adder and
            // remover.
            FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
        }
    }

    [Serializable]
    internal sealed class MouseButtonHandlerFactoryAlt : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler>
    {
        [DebuggerNonUserCode]
        internal MouseButtonHandlerFactoryAlt()
        {
        }

        public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
        {
            // A new delegate per call, as in MouseButtonHandlerFactory.
            return new MouseButtonEventHandler(new TextSurface.MouseButtonHandlerWrapperAlt(callback).Invoke);
        }
    }

    [Serializable]
    internal sealed class TextModeMouseDownHandler : FSharpFunc<MouseButtonEventArgs, Unit>
    {
        public BehaviorSubject<BrushMode> brushMode;
        public BehaviorSubject<PenSize> penSize;
        public BehaviorSubject<Color> penColor;
        public FSharpFunc<UIElement[], Unit> addNewUndoState;
        public Canvas previewCanvas;
        public Canvas commitCanvas;
        public Subject<Unit> previewCanvasMouseDownDelayed;
        public TextBox liveTextTextBox;
        public Grid liveTextGrid;
        public TextBlock hackTextBlock;

        [DebuggerNonUserCode]
        internal TextModeMouseDownHandler(BehaviorSubject<BrushMode> brushMode, BehaviorSubject<PenSize> penSize, BehaviorSubject<Color> penColor, FSharpFunc<UIElement[], Unit> addNewUndoState, Canvas previewCanvas, Canvas commitCanvas, Subject<Unit> previewCanvasMouseDownDelayed, TextBox liveTextTextBox, Grid liveTextGrid, TextBlock hackTextBlock)
        {
            this.brushMode = brushMode;
            this.penSize = penSize;
            this.penColor = penColor;
            this.addNewUndoState = addNewUndoState;
            this.previewCanvas = previewCanvas;
            this.commitCanvas = commitCanvas;
            this.previewCanvasMouseDownDelayed = previewCanvasMouseDownDelayed;
            this.liveTextTextBox = liveTextTextBox;
            this.liveTextGrid = liveTextGrid;
            this.hackTextBlock = hackTextBlock;
        }

        /// <summary>
        /// In text mode the steps run in a set order. Pending text is committed first, while the
        /// Tag still holds the previous position. Next the grid moves to the click and the Tag is
        /// rebuilt. Only then does the box take focus and subscribers get notified, so they see the
        /// new placement.
        /// </summary>
        public override Unit Invoke(MouseButtonEventArgs args)
        {
            Unit result;
            // In every other brush mode the click is left alone and unit is returned.
            if (this.brushMode.Value.Equals(BrushMode.Text, LanguagePrimitives.GenericEqualityComparer))
            {
                TextSurface.CommitLiveText(this.penColor, this.addNewUndoState, this.commitCanvas, this.liveTextTextBox, this.liveTextGrid, this.hackTextBlock, null);
                WindowsPoint p = args.GetPosition(this.previewCanvas);
                // The 5.0 / 5.0 factor is 1, so x is the click X plus the pen size number minus 2.
                // For a click at X = 100 with sizeToNum giving 10, x = 100 + 10 - 2 = 108; y is
                // the click Y unchanged.
                double x = p.X + 5.0 / 5.0 * TextSurface.sizeToNum(this.penSize.Value) - 2.0;
                double y = p.Y;
                ((TranslateTransform)this.liveTextGrid.RenderTransform).SetValue(TranslateTransform.XProperty, x);
                ((TranslateTransform)this.liveTextGrid.RenderTransform).SetValue(TranslateTransform.YProperty, y);
                // The cast above assumes RenderTransform is a TranslateTransform. This unbox
                // assumes the Tag holds a TextItem, whose text, size and colour carry over.
                TextSurface.TextItem textItem = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<TextSurface.TextItem>(this.liveTextTextBox.Tag);
                // A new TextItem is built with the old text, size and colour but the new
                // position, so the commit step reads the position the user clicked.
                this.liveTextTextBox.Tag = new TextSurface.TextItem(textItem.Text, textItem.Size, new WindowsPoint(x, y), textItem.Color);
                // Focus routes keystrokes to the text box so typing lands at the new spot.
                this.liveTextTextBox.Focus();
                // Emits unit only after the box is positioned and focused.
                this.previewCanvasMouseDownDelayed.OnNext(null);
                result = null;
            }
            else
            {
                result = null;
            }
            return result;
        }
    }

    [Serializable]
    internal sealed class SetCommitHitTestVisible : FSharpFunc<bool, Unit>
    {
        public Canvas commitCanvas;

        [DebuggerNonUserCode]
        internal SetCommitHitTestVisible(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }

        public override Unit Invoke(bool enabled)
        {
            // False lets mouse input pass through this canvas to elements beneath it; true makes
            // it receive hits again.
            this.commitCanvas.IsHitTestVisible = enabled;
            return null;
        }
    }

    [Serializable]
    internal sealed class IsEraserMode : FSharpFunc<BrushMode, bool>
    {
        [DebuggerNonUserCode]
        internal IsEraserMode()
        {
        }

        public override bool Invoke(BrushMode bm)
        {
            // True only for BrushMode.Eraser; every other mode gives false.
            return bm.Equals(BrushMode.Eraser, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    [Serializable]
    internal sealed class SetPreviewHitTestVisible : FSharpFunc<bool, Unit>
    {
        public Canvas previewCanvas;

        [DebuggerNonUserCode]
        internal SetPreviewHitTestVisible(Canvas previewCanvas)
        {
            this.previewCanvas = previewCanvas;
        }

        public override Unit Invoke(bool enabled)
        {
            // Same switch as SetCommitHitTestVisible, applied to the preview canvas.
            this.previewCanvas.IsHitTestVisible = enabled;
            return null;
        }
    }

    [Serializable]
    internal sealed class BrushModeEquals : FSharpFunc<BrushMode, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BrushMode x;

        [DebuggerNonUserCode]
        internal BrushModeEquals(BrushMode x)
        {
            this.x = x;
        }

        public override bool Invoke(BrushMode y)
        {
            // Compares the captured mode with each incoming one; for instance,
            // BrushModeEquals(BrushMode.Text) is true only for Text.
            return this.x.Equals(y, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    [Serializable]
    internal sealed class ResetCommitCanvas : FSharpFunc<Unit, Unit>
    {
        public Canvas commitCanvas;
        public TextBlock hackTextBlock;

        [DebuggerNonUserCode]
        internal ResetCommitCanvas(Canvas commitCanvas, TextBlock hackTextBlock)
        {
            this.commitCanvas = commitCanvas;
            this.hackTextBlock = hackTextBlock;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            // Clearing removes every child, including the hack text block, so it is added back
            // afterward. Doing it in the other order would leave the canvas with no children.
            this.commitCanvas.Children.Clear();
            this.commitCanvas.Children.Add(this.hackTextBlock);
            return null;
        }
    }

    [Serializable]
    internal sealed class GetTextItemTag : FSharpFunc<TextBlock, TextSurface.TextItem>
    {
        [DebuggerNonUserCode]
        internal GetTextItemTag()
        {
        }

        public override TextSurface.TextItem Invoke(TextBlock u)
        {
            // Unboxes the block's Tag as a TextItem; filtering with HasTextItemTag first leaves
            // only blocks that carry one.
            return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<TextSurface.TextItem>(u.Tag);
        }
    }

    [Serializable]
    internal sealed class HasTextItemTag : FSharpFunc<TextBlock, bool>
    {
        [DebuggerNonUserCode]
        internal HasTextItemTag()
        {
        }

        public override bool Invoke(TextBlock t)
        {
            // False for blocks with no Tag, such as blocks that were never given a TextItem.
            return t.Tag != null;
        }
    }

    [Serializable]
    internal sealed partial class TextItemsProvider : FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>
    {
        /// <summary>
        /// Canvas captured when this function value is built, held for as long as the function
        /// value lives.
        /// </summary>
        public Canvas commitCanvas;

        [DebuggerNonUserCode]
        internal TextItemsProvider(Canvas commitCanvas)
        {
            this.commitCanvas = commitCanvas;
        }
    }
}
