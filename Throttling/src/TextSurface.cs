/*
 * Turns pen settings and text items into WPF elements on a drawing canvas, and handles erasing and
 * committing typed text. sizeToNum maps each PenSize case to a scale that penSizeToMargin and
 * textItemToUIElement both build on, so a text's size and its offset change together.
 * EraseElementsAt and CommitLiveText both change the children of commitCanvas and then pass
 * addNewUndoState an array of those children, filtered through a predicate built from
 * hackTextBlock. CreatePenPreview ties a rectangle to the pen size and color subjects.
 */
using ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using static ViewModel.ViewModel;
using Color = ViewModel.ViewModel.Color;

public static partial class TextSurface
{
    /// <summary>
    /// Any PenSize that is not Small, Medium, Large or Party reaches the last branch and gets 6.
    /// </summary>
    public static double sizeToNum(PenSize penSize)
    {
        if (penSize.IsSmall)
        {
            return 0.4;
        }
        else
        {
            if (penSize.IsMedium)
            {
                return 0.7;
            }
            else
            {
                if (penSize.IsLarge)
                {
                    return 1.5;
                }
                else
                {
                    if (penSize.IsParty)
                    {
                        return 3.2;
                    }
                    else
                    {
                        return 6;
                    }
                }
            }
        }
    }

    public static Thickness penSizeToMargin(PenSize penSize)
    {
        Thickness margin = new Thickness();
        // -5 / 5 is integer division giving -1, so Left is 1 minus the size scale: Small gives 1 -
        // 0.4 = 0.6, and the last case gives 1 - 6 = -5.
        margin.Left = (-5 / 5) * sizeToNum(penSize) - 1 + 2;
        margin.Top = (-45 / 5) * sizeToNum(penSize);
        double num = (-45 / 5) * 1;
        double num2;
        if (penSize.IsSmall)
        {
            num2 = -6;
        }
        else
        {
            if (penSize.IsMedium)
            {
                num2 = -3;
            }
            else
            {
                if (penSize.IsLarge)
                {
                    num2 = 5;
                }
                else
                {
                    if (penSize.IsParty)
                    {
                        num2 = 20;
                    }
                    else
                    {
                        num2 = 46;
                    }
                }
            }
        }
        // Top ends as -9 minus the per-size offset, which lifts larger text further: Small gives
        // -9 - (-6) = -3, Large gives -9 - 5 = -14, and the last case gives -9 - 46 = -55.
        margin.Top = num - num2;
        return margin;
    }

    public static UIElement textItemToUIElement(TextSurface.TextItem textItem)
    {
        TextBlock textBlock = new TextBlock();
        {
            var withBlock = textBlock;
            {
                Color colorProxy = textItem.colorValue;

                // The brush uses only the item's red, green and blue channels and is frozen, so it
                // can be shared and is not tracked for changes.
                withBlock.Foreground = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromRgb(colorProxy.Red, colorProxy.Green, colorProxy.Blue)).GetAsFrozen();
            }
            withBlock.Margin = penSizeToMargin(textItem.sizeValue);
            withBlock.RenderTransform = new TranslateTransform(textItem.positionValue.X, textItem.positionValue.Y);
            // Font size is 30 times the scale: 12 for Small, 21 for Medium, 45 for Large, 96 for
            // Party, and 180 otherwise.
            withBlock.FontSize = sizeToNum(textItem.sizeValue) * 30;
            withBlock.FontWeight = FontWeights.SemiBold;
            withBlock.FontFamily = new FontFamily("Segoe UI");
            withBlock.Text = textItem.textValue;
            withBlock.Padding = new Thickness(2, 0, 0, 0);
            withBlock.UseLayoutRounding = true;
            withBlock.Cursor = TextSurface.Cursors.Eraser;
            // With the source item kept in Tag, code that reads the canvas back can get the
            // TextItem from the element.
            withBlock.Tag = textItem;
        }
        return textBlock;
    }

    internal static Rectangle CreatePenPreview(BehaviorSubject<PenSize> penSize, BehaviorSubject<Color> penColor, Unit unitVar0)
    {
        Rectangle item = new Rectangle();
        {
            var withBlock = item;
            // With hit testing off, the preview never answers an input hit test under the pointer.
            withBlock.IsHitTestVisible = false;
            withBlock.RenderTransform = new TranslateTransform();
            {
                var withBlock1 = withBlock;
                withBlock1.CacheMode = new BitmapCache()
                {
                    SnapsToDevicePixels = true
                };
            }
        }
        // Both subjects are BehaviorSubjects, so each handler is given the current size or color
        // as soon as it subscribes, before any later change arrives.
        IDisposable subscription = FSharp.Control.Reactive.ObservableModule.subscribe(new PenSizeHandler(item), penSize);
        subscription = FSharp.Control.Reactive.ObservableModule.subscribe(new PenColorHandler(item), penColor);
        return item;
    }

    internal static void EraseElementsAt(BehaviorSubject<BrushMode> brushMode, FSharpFunc<UIElement[], Unit> addNewUndoState, Canvas commitCanvas, TextBlock hackTextBlock, Point pos, int count)
    {
        // Each pass hit-tests the topmost element at pos again. The loop ends when nothing is left
        // under the point, or at once in any mode but Eraser, which removes nothing.
        while (true)
        {
            var i = commitCanvas.InputHitTest(pos);
            if (i == null)
            {
                break;
            }
            else
            {
                if (brushMode.Value.Equals(BrushMode.Eraser, LanguagePrimitives.GenericEqualityComparer))
                {
                    // Removing the hit element lets the next hit test at the same point reach
                    // whatever lay beneath it, so a whole stack under the pointer is erased in one
                    // call.
                    commitCanvas.Children.Remove((UIElement)i);
                }
                else
                {
                    break;
                }
                count = count + 1;
            }
        }

        // An undo step is recorded only if something was erased, counting any count passed in.
        if (count > 0)
        {
            // Seq.toArray puts the filtered children into a new array, so later changes to the
            // canvas's child collection don't change the recorded undo state.
            FSharpFunc<UIElement, bool> isHackTextBlock = new ElementEqualityPredicate(hackTextBlock);
            addNewUndoState.Invoke(SeqModule.ToArray<UIElement>(SeqModule.Filter<UIElement>(new ElementPredicateNegation(isHackTextBlock), SeqModule.Cast<UIElement>(commitCanvas.Children))));
        }
    }

    internal static void CommitLiveText(BehaviorSubject<Color> penColor, FSharpFunc<UIElement[], Unit> addNewUndoState, Canvas commitCanvas, TextBox liveTextTextBox, Grid liveTextGrid, TextBlock hackTextBlock, Unit unitVar0)
    {
        // Empty text commits nothing and records no undo step.
        if (!string.Equals(liveTextTextBox.Text, ""))
        {
            // The transform is cloned so that the committed block keeps its current position when
            // the live grid is moved for the next text.
            TranslateTransform translate = (TranslateTransform)liveTextGrid.RenderTransform.Clone();
            TextBlock liveTextTextBlock = new TextBlock();
            {
                var withBlock = liveTextTextBlock;
                // The color is the pen's color at the time of the commit, while size, weight and
                // font family are copied from the text box.
                withBlock.Foreground = (Brush)ColorToBrush(penColor.Value).GetAsFrozen();
                withBlock.Margin = liveTextTextBox.Margin;
                withBlock.RenderTransform = translate;
                withBlock.FontSize = liveTextTextBox.FontSize;
                withBlock.FontWeight = liveTextTextBox.FontWeight;
                withBlock.FontFamily = liveTextTextBox.FontFamily;
                withBlock.Text = liveTextTextBox.Text;
                withBlock.Padding = new Thickness(2, 0, 0, 0);
                withBlock.UseLayoutRounding = true;
                withBlock.Cursor = TextSurface.Cursors.Eraser;
                withBlock.Tag = liveTextTextBox.Tag;
            }
            // The block is added before the undo snapshot is taken, so the snapshot includes it.
            // The text box is cleared only after its Text has been copied into the block.
            commitCanvas.Children.Add(liveTextTextBlock);
            addNewUndoState.Invoke(SeqModule.ToArray<UIElement>(SeqModule.Filter<UIElement>(new NegatedElementPredicateAlt(new ElementEqualsAlt(hackTextBlock)), SeqModule.Cast<UIElement>(commitCanvas.Children))));
            liveTextTextBox.Text = "";
            liveTextTextBlock.InvalidateVisual();
        }
    }
}
