/*
 * Function objects that link a TextBox's caret display to reactive streams. Paired classes add and
 * remove a delegate on the box's SelectionChanged, GotFocus and LostFocus events and on a move
 * circle's left-button press. Factory classes turn a curried F# callback of sender and event args
 * into the matching WPF delegate through a small invoker object. Predicate classes map events to
 * constants, to whether text is selected, or to a BrushMode match, and one combines two flags with
 * AND. The effect side shows or hides a Rectangle carat, pushes flags into a BehaviorSubject, and
 * animates the carat to the position of the selection start, offset by the current pen size.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using Microsoft.FSharp.Core;
using FSharp.Control.Reactive;
using System.Diagnostics;

using static ViewModel.ViewModel;


public static partial class TextSurface
{
    /// <summary>
    /// Adds the given delegate to the captured TextBox's SelectionChanged event. The F# Unit result
    /// is returned as null, which is how Unit's single value is represented at run time.
    /// </summary>
    [Serializable]
    internal sealed class AttachSelectionChangedHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        /// <summary>
        /// The box whose event is wired. It is set once in the constructor and read on every
        /// Invoke.
        /// </summary>
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal AttachSelectionChangedHandler(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.SelectionChanged += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Removes a delegate from SelectionChanged. Removal matches by delegate equality, so it only
    /// detaches a handler if it gets the same delegate instance the attach side received.
    /// </summary>
    [Serializable]
    internal sealed class DetachSelectionChangedHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal DetachSelectionChangedHandler(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.SelectionChanged -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Adapts a curried F# function (sender first, then args) to the two-parameter (sender, e)
    /// shape that RoutedEventHandler expects, by holding the function and exposing a matching
    /// instance method.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [Serializable]
    internal sealed class RoutedEventCallbackInvoker
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventCallbackInvoker(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, RoutedEventArgs e)
        {
            // InvokeFast applies both arguments in one call when the callback can take two at
            // once, and otherwise applies them one after the other. Either way the result is the
            // same.
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }

    /// <summary>
    /// Each Invoke wraps the callback in a fresh invoker and a fresh delegate, so two calls with
    /// the same callback give delegates that are not equal. Keep the delegate that was attached if
    /// it must later be detached.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventHandlerFactoryA : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCode]
        internal RoutedEventHandlerFactoryA() { }

        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new RoutedEventCallbackInvoker(callback).Invoke);
        }
    }

    /// <summary>
    /// Predicate that passes every routed event, giving a constant true for a filter or map step.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysTrueRoutedEventPredicate : FSharpFunc<RoutedEventArgs, bool>
    {
        [DebuggerNonUserCode]
        internal AlwaysTrueRoutedEventPredicate() { }

        public override bool Invoke(RoutedEventArgs args)
        {
            return true;
        }
    }

    /// <summary>
    /// Adds the delegate to the captured TextBox's GotFocus event and returns Unit as null.
    /// </summary>
    [Serializable]
    internal sealed class AttachGotFocusHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal AttachGotFocusHandler(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.GotFocus += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Removes the delegate from GotFocus. This only takes effect with the same instance that was
    /// added.
    /// </summary>
    [Serializable]
    internal sealed class DetachGotFocusHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal DetachGotFocusHandler(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.GotFocus -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Same adaptation as RoutedEventCallbackInvoker, as a separate class that
    /// RoutedEventHandlerFactoryB builds.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [Serializable]
    internal sealed class RoutedEventCallbackInvokerB
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventCallbackInvokerB(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, RoutedEventArgs e)
        {
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }

    /// <summary>
    /// Builds a new RoutedEventHandler per call around a RoutedEventCallbackInvokerB, so delegate
    /// identity again depends on keeping the returned object.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventHandlerFactoryB : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCode]
        internal RoutedEventHandlerFactoryB() { }

        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new RoutedEventCallbackInvokerB(callback).Invoke);
        }
    }

    /// <summary>
    /// Predicate that maps every routed event to false, whatever the event carries.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysFalseRoutedEventPredicate : FSharpFunc<RoutedEventArgs, bool>
    {
        [DebuggerNonUserCode]
        internal AlwaysFalseRoutedEventPredicate() { }

        public override bool Invoke(RoutedEventArgs args)
        {
            return false;
        }
    }

    /// <summary>
    /// Adds the delegate to the captured TextBox's LostFocus event.
    /// </summary>
    [Serializable]
    internal sealed class AttachLostFocusHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal AttachLostFocusHandler(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.LostFocus += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Removes the delegate from LostFocus. Removal needs the same delegate instance that was
    /// attached.
    /// </summary>
    [Serializable]
    internal sealed class DetachLostFocusHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal DetachLostFocusHandler(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.LostFocus -= eventDelegate;
            return null;
        }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [Serializable]
    internal sealed class RoutedEventCallbackInvokerC
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventCallbackInvokerC(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, RoutedEventArgs e)
        {
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }

    /// <summary>
    /// Wraps a callback in a fresh RoutedEventCallbackInvokerC and returns its Invoke as a
    /// RoutedEventHandler.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventHandlerFactoryC : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCode]
        internal RoutedEventHandlerFactoryC() { }

        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new RoutedEventCallbackInvokerC(callback).Invoke);
        }
    }

    /// <summary>
    /// True only when at least one character is selected. A bare caret has SelectionLength 0 and
    /// gives false. The box is read when the predicate runs, not when the event was raised.
    /// </summary>
    [Serializable]
    internal sealed class HasSelectionPredicate : FSharpFunc<RoutedEventArgs, bool>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal HasSelectionPredicate(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override bool Invoke(RoutedEventArgs args)
        {
            return textBox.SelectionLength > 0;
        }
    }

    /// <summary>
    /// A further SelectionChanged attach class with the same effect as the first. Each instance
    /// captures its own box.
    /// </summary>
    [Serializable]
    internal sealed class AttachSelectionChangedHandlerB : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal AttachSelectionChangedHandlerB(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.SelectionChanged += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Removes the delegate from SelectionChanged on the captured box.
    /// </summary>
    [Serializable]
    internal sealed class DetachSelectionChangedHandlerB : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal DetachSelectionChangedHandlerB(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.SelectionChanged -= eventDelegate;
            return null;
        }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [Serializable]
    internal sealed class RoutedEventCallbackInvokerD
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventCallbackInvokerD(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, RoutedEventArgs e)
        {
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }

    /// <summary>
    /// Builds a RoutedEventHandler around a new RoutedEventCallbackInvokerD on every call.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventHandlerFactoryD : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCode]
        internal RoutedEventHandlerFactoryD() { }

        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new RoutedEventCallbackInvokerD(callback).Invoke);
        }
    }

    /// <summary>
    /// Shows the carat for true and hides it for false. Hidden, unlike Collapsed, keeps the carat
    /// in layout, so its size and transform stay in place while it is not drawn.
    /// </summary>
    [Serializable]
    internal sealed class CaratVisibilitySetter : FSharpFunc<bool, Unit>
    {
        public Rectangle textCarat;

        [DebuggerNonUserCode]
        internal CaratVisibilitySetter(Rectangle textCarat)
        {
            this.textCarat = textCarat;
        }

        public override Unit Invoke(bool showCarat)
        {
            textCarat.Visibility = (showCarat ? Visibility.Visible : Visibility.Hidden);
            return null;
        }
    }

    /// <summary>
    /// Returns the AND of the pair: (true, true) gives true, while (true, false) and (false, true)
    /// both give false. Item1 is only read when Item2 is true.
    /// </summary>
    [Serializable]
    internal sealed class BoolPairConjunction : FSharpFunc<Tuple<bool, bool>, bool>
    {
        [DebuggerNonUserCode]
        internal BoolPairConjunction() { }

        public override bool Invoke(Tuple<bool, bool> tupledArg)
        {
            bool b = tupledArg.Item1;
            var timerside = tupledArg.Item2;
            if (timerside)
            {
                return b;
            }
            return false;
        }
    }

    /// <summary>
    /// Tests whether a BrushMode equals the one captured at construction, using FSharp.Core's
    /// generic equality comparer for the comparison.
    /// </summary>
    [Serializable]
    internal sealed class BrushModeEqualityPredicate : FSharpFunc<BrushMode, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BrushMode brushMode;

        [DebuggerNonUserCode]
        internal BrushModeEqualityPredicate(BrushMode brushMode)
        {
            this.brushMode = brushMode;
        }

        public override bool Invoke(BrushMode y)
        {
            return brushMode.Equals(y, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    /// <summary>
    /// Moves the carat Rectangle to the screen position of the selection start, through
    /// TranslateTransform X and Y animations. The offsets scale with the pen size read from the
    /// BehaviorSubject's current value at the moment of the call. The carat's RenderTransform must
    /// be a TranslateTransform, because the current X and Y are read through a cast.
    /// </summary>
    [Serializable]
    internal sealed class CaratAnimator : FSharpFunc<bool, Unit>
    {
        public BehaviorSubject<PenSize> penSize;

        public Rectangle textCarat;

        public TextBox textBox;

        [DebuggerNonUserCode]
        internal CaratAnimator(BehaviorSubject<PenSize> penSize, Rectangle textCarat, TextBox textBox)
        {
            this.penSize = penSize;
            this.textCarat = textCarat;
            this.textBox = textBox;
        }

        public override Unit Invoke(bool animate)
        {
            // With animate false the duration is zero, so the carat jumps to its target at once
            // instead of gliding for 160 ms.
            double durationMs = animate ? 160 : 0;
            // Rect of the character at SelectionStart. With a selection, this is the start of the
            // range, not the end being dragged.
            Rect rectFromCharacterIndex = textBox.GetRectFromCharacterIndex(textBox.SelectionStart);
            // An empty Rect has an infinite Left, as happens when no layout is available. The
            // carat is then sent to (0, 0) rather than toward infinity.
            Tuple<double, double> tuple = double.IsInfinity(rectFromCharacterIndex.Left) ? new Tuple<double, double>(0, 0) : new Tuple<double, double>(rectFromCharacterIndex.Left, rectFromCharacterIndex.Top);
            // Item2 is the Top and Item1 the Left, so "top" feeds the Y animation and "left"
            // feeds the X animation.
            double top = tuple.Item2;
            double left = tuple.Item1;
            // The X target is left minus 5.0/5.0, that is 1.0, times sizeToNum of the current pen
            // size. If that gives 4 and left is 100, X ends at 96. Starting from the transform's
            // current X, which includes any running animation, lets a new call take over mid-glide
            // without a jump.
            textCarat.RenderTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(((TranslateTransform)textCarat.RenderTransform).X, left - 5.0 / 5.0 * sizeToNum(penSize.Value), new Duration(TimeSpan.FromMilliseconds(durationMs))) {
              // An exponent-4 ease-out covers most of the distance early and then settles slowly
              // on the target.
              EasingFunction = new ExponentialEase {
                Exponent = 4.0,
                EasingMode = EasingMode.EaseOut
              }
            });
            // (57.0 - 12.0 - 45.0) is 0, so the Y target equals top for any pen size. A Rect with
            // top 30 sends Y to 30.
            textCarat.RenderTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(((TranslateTransform)textCarat.RenderTransform).Y, top + (57.0 - 12.0 - 45.0) / 5.0 * sizeToNum(penSize.Value), new Duration(TimeSpan.FromMilliseconds(durationMs))) {
              EasingFunction = new ExponentialEase {
                Exponent = 4.0,
                EasingMode = EasingMode.EaseOut
              }
            });
            
            return null;
        }
    }

    /// <summary>
    /// A second predicate that maps every routed event to true.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysTrueRoutedEventPredicateB : FSharpFunc<RoutedEventArgs, bool>
    {
        [DebuggerNonUserCode]
        internal AlwaysTrueRoutedEventPredicateB() { }

        public override bool Invoke(RoutedEventArgs args)
        {
            return true;
        }
    }

    /// <summary>
    /// Adds the delegate to SelectionChanged on the box captured by this instance.
    /// </summary>
    [Serializable]
    internal sealed class AttachSelectionChangedHandlerC : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal AttachSelectionChangedHandlerC(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.SelectionChanged += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Removes the delegate from SelectionChanged. Only the instance that was attached is removed.
    /// </summary>
    [Serializable]
    internal sealed class DetachSelectionChangedHandlerC : FSharpFunc<RoutedEventHandler, Unit>
    {
        public TextBox textBox;

        [DebuggerNonUserCode]
        internal DetachSelectionChangedHandlerC(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            textBox.SelectionChanged -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Same curried-callback adaptation for routed events, as built by RoutedEventHandlerFactoryE.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [Serializable]
    internal sealed class RoutedEventCallbackInvokerE
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventCallbackInvokerE(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, RoutedEventArgs e)
        {
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }

    /// <summary>
    /// Each call gives a new invoker and delegate, so the caller must hold the returned handler for
    /// detaching.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventHandlerFactoryE : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCode]
        internal RoutedEventHandlerFactoryE() { }

        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new RoutedEventCallbackInvokerE(callback).Invoke);
        }
    }

    /// <summary>
    /// Ignores the pen size it receives and always returns false.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysFalsePenSizePredicate : FSharpFunc<PenSize, bool>
    {
        [DebuggerNonUserCode]
        internal AlwaysFalsePenSizePredicate() { }

        public override bool Invoke(PenSize size)
        {
            return false;
        }
    }

    /// <summary>
    /// Maps any Unit signal to false.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysFalseUnitPredicate : FSharpFunc<Unit, bool>
    {
        [DebuggerNonUserCode]
        internal AlwaysFalseUnitPredicate() { }

        public override bool Invoke(Unit unit)
        {
            return false;
        }
    }

    /// <summary>
    /// Forwards each flag to the BehaviorSubject. The subject keeps it as its current value and
    /// hands it to subscribers that join later.
    /// </summary>
    [Serializable]
    internal sealed class BoolSubjectPusher : FSharpFunc<bool, Unit>
    {
        public BehaviorSubject<bool> boolSubject;

        [DebuggerNonUserCode]
        internal BoolSubjectPusher(BehaviorSubject<bool> boolSubject)
        {
            this.boolSubject = boolSubject;
        }

        public override Unit Invoke(bool value)
        {
            boolSubject.OnNext(value);
            
            return null;
        }
    }

    /// <summary>
    /// Predicate that passes every mouse-button event.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysTrueMouseButtonPredicate : FSharpFunc<MouseButtonEventArgs, bool>
    {
        [DebuggerNonUserCode]
        internal AlwaysTrueMouseButtonPredicate() { }

        public override bool Invoke(MouseButtonEventArgs args)
        {
            return true;
        }
    }

    /// <summary>
    /// Adds the delegate to the move circle's MouseLeftButtonDown event and returns Unit as null.
    /// </summary>
    [Serializable]
    internal sealed class AttachMoveCircleMouseDownHandler : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public TextMoveCircle moveCircle;

        [DebuggerNonUserCode]
        internal AttachMoveCircleMouseDownHandler(TextMoveCircle moveCircle)
        {
            this.moveCircle = moveCircle;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            moveCircle.MouseLeftButtonDown += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Removes the delegate from MouseLeftButtonDown. Removal needs the same delegate instance that
    /// was added.
    /// </summary>
    [Serializable]
    internal sealed class DetachMoveCircleMouseDownHandler : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public TextMoveCircle moveCircle;

        [DebuggerNonUserCode]
        internal DetachMoveCircleMouseDownHandler(TextMoveCircle moveCircle)
        {
            this.moveCircle = moveCircle;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            moveCircle.MouseLeftButtonDown -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Adapter like the routed-event invokers, but it forwards MouseButtonEventArgs, so the
    /// callback can read button and position data.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [Serializable]
    internal sealed class MouseButtonCallbackInvoker
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

        public MouseButtonCallbackInvoker(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, MouseButtonEventArgs e)
        {
            // Applies sender and args to the curried callback in one InvokeFast call. The result
            // is the same as applying them one at a time.
            FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }
}
