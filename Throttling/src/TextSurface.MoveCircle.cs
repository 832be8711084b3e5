using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

public static partial class TextSurface
{
    /// <summary>
    /// The pen colour as a WPF brush, opaque.
    /// </summary>
    internal static SolidColorBrush ColorToBrush(ViewModel.ViewModel.Color col)
    {
        return new SolidColorBrush(System.Windows.Media.Color.FromRgb(col.Red, col.Green, col.Blue));
    }

    /// <summary>
    /// Releasing the move handle or pressing on the canvas ends a drag, so both map to false.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysFalseMouseButtonPredicate : FSharpFunc<MouseButtonEventArgs, bool>
    {
        [DebuggerNonUserCode]
        internal AlwaysFalseMouseButtonPredicate() { }

        public override bool Invoke(MouseButtonEventArgs args)
        {
            return false;
        }
    }

    [Serializable]
    internal sealed class MoveCircleMouseUpAttacher : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public TextMoveCircle moveCircle;

        [DebuggerNonUserCode]
        internal MoveCircleMouseUpAttacher(TextMoveCircle moveCircle)
        {
            this.moveCircle = moveCircle;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            moveCircle.MouseLeftButtonUp += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal sealed class MoveCircleMouseUpDetacher : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public TextMoveCircle moveCircle;

        [DebuggerNonUserCode]
        internal MoveCircleMouseUpDetacher(TextMoveCircle moveCircle)
        {
            this.moveCircle = moveCircle;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            moveCircle.MouseLeftButtonUp -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Moves the live text grid by the distance the mouse went since the press on the handle, and
    /// puts the new place into the text box's TextItem. The tuple is (mouse position, (press
    /// position, (grid X, grid Y) at the press)), all in input-canvas coordinates.
    /// </summary>
    [Serializable]
    internal sealed class GridMoveAndTagUpdater : FSharpFunc<Tuple<Point, Tuple<Point, Tuple<double, double>>>, Unit>
    {
        public TextBox liveTextTextBox;
        public Grid liveTextGrid;

        [DebuggerNonUserCode]
        internal GridMoveAndTagUpdater(TextBox liveTextTextBox, Grid liveTextGrid)
        {
            this.liveTextTextBox = liveTextTextBox;
            this.liveTextGrid = liveTextGrid;
        }

        public override Unit Invoke(Tuple<Point, Tuple<Point, Tuple<double, double>>> tupledArg)
        {
            Point mousePos = tupledArg.Item1;
            Point downPos = tupledArg.Item2.Item1;
            double x = tupledArg.Item2.Item2.Item1 + (mousePos.X - downPos.X);
            double y = tupledArg.Item2.Item2.Item2 + (mousePos.Y - downPos.Y);
            ((TranslateTransform)this.liveTextGrid.RenderTransform).SetValue(TranslateTransform.XProperty, x);
            ((TranslateTransform)this.liveTextGrid.RenderTransform).SetValue(TranslateTransform.YProperty, y);
            TextItem textItem = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<TextItem>(this.liveTextTextBox.Tag);
            this.liveTextTextBox.Tag = new TextItem(textItem.Text, textItem.Size, new Point(x, y), textItem.Color);
            return null;
        }
    }

    [Serializable]
    internal sealed class IsDraggingPredicate : FSharpFunc<Tuple<Point, Tuple<Point, Tuple<double, double>>>, bool>
    {
        public BehaviorSubject<bool> isDragging;

        [DebuggerNonUserCode]
        internal IsDraggingPredicate(BehaviorSubject<bool> isDragging)
        {
            this.isDragging = isDragging;
        }

        public override bool Invoke(Tuple<Point, Tuple<Point, Tuple<double, double>>> _arg1)
        {
            return this.isDragging.Value;
        }
    }

    /// <summary>
    /// A press on the move handle, as the press position on the input canvas and the live grid's
    /// offset at that moment.
    /// </summary>
    [Serializable]
    internal sealed class MousePositionProjector : FSharpFunc<MouseButtonEventArgs, Tuple<Point, Tuple<double, double>>>
    {
        public Canvas previewCanvas;
        public Grid liveTextGrid;

        [DebuggerNonUserCode]
        internal MousePositionProjector(Canvas previewCanvas, Grid liveTextGrid)
        {
            this.previewCanvas = previewCanvas;
            this.liveTextGrid = liveTextGrid;
        }

        public override Tuple<Point, Tuple<double, double>> Invoke(MouseButtonEventArgs args)
        {
            TranslateTransform translate = (TranslateTransform)this.liveTextGrid.RenderTransform;
            return new Tuple<Point, Tuple<double, double>>(args.GetPosition(this.previewCanvas), new Tuple<double, double>(translate.X, translate.Y));
        }
    }

    [Serializable]
    internal sealed class MouseButtonHandledMarker : FSharpFunc<MouseButtonEventArgs, Unit>
    {
        [DebuggerNonUserCode]
        internal MouseButtonHandledMarker() { }

        public override Unit Invoke(MouseButtonEventArgs args)
        {
            args.Handled = true;
            return null;
        }
    }

    /// <summary>
    /// The move handle shows only while there is text to move.
    /// </summary>
    [Serializable]
    internal sealed class MoveCircleVisibilityUpdater : FSharpFunc<TextChangedEventArgs, Unit>
    {
        public TextBox textBox;
        public TextMoveCircle moveCircle;

        [DebuggerNonUserCode]
        internal MoveCircleVisibilityUpdater(TextBox textBox, TextMoveCircle moveCircle)
        {
            this.textBox = textBox;
            this.moveCircle = moveCircle;
        }

        public override Unit Invoke(TextChangedEventArgs _arg1)
        {
            this.moveCircle.Visibility = string.Equals(this.textBox.Text, "") ? Visibility.Hidden : Visibility.Visible;
            return null;
        }
    }

    /// <summary>
    /// Puts an undo state's text elements back on the commit canvas, after the hidden measuring
    /// block, in place of what is there.
    /// </summary>
    [Serializable]
    internal sealed class CommitCanvasRefresher : FSharpFunc<UIElement[], Unit>
    {
        public Canvas commitCanvas;
        public TextBlock hackTextBlock;

        [DebuggerNonUserCode]
        internal CommitCanvasRefresher(Canvas commitCanvas, TextBlock hackTextBlock)
        {
            this.commitCanvas = commitCanvas;
            this.hackTextBlock = hackTextBlock;
        }

        public override Unit Invoke(UIElement[] texts)
        {
            this.commitCanvas.Children.Clear();
            this.commitCanvas.Children.Add(this.hackTextBlock);
            foreach (UIElement text in texts)
            {
                this.commitCanvas.Children.Add(text);
            }
            return null;
        }
    }

    internal sealed partial class TextItemsProvider
    {
        /// <summary>
        /// The committed text items, read from the Tags of the commit canvas's text blocks; the
        /// hidden measuring block has no Tag. The list is taken at the call, on the UI thread.
        /// </summary>
        public override IEnumerable<TextSurface.TextItem> Invoke(Unit unitVar0)
        {
            return SeqModule.ToList<TextSurface.TextItem>(SeqModule.Map<TextBlock, TextSurface.TextItem>(new GetTextItemTag(), SeqModule.Filter<TextBlock>(new HasTextItemTag(), SeqModule.Cast<TextBlock>(this.commitCanvas.Children))));
        }
    }
}
