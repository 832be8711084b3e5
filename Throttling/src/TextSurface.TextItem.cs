/*
 * Backs a text-entry surface built from a XAML control, an immutable TextItem record and small
 * function objects that connect WPF events to reactive subjects. Mouse enter and leave on a
 * preview canvas become true and false pushed into a BehaviorSubject<bool>, through adder and
 * remover pairs that attach and detach handlers built from curried callbacks. Pen size and colour
 * values resize and fill a rectangle, shift a text box and text block, and recolour text runs.
 * Typing in the text box is copied into a text block and into the TextItem held in the box's Tag.
 * On a routed event the block is rebuilt as three runs split around the selection; each rebuild
 * disposes the previous colour subscription before making a new one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using FSharp.Control.Reactive;
using FsXaml;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class TextSurface {

  /// <summary>
  /// UserControl defined in TextMoveCircle.xaml
  /// </summary>
  [TypeProviderXmlDoc(@"UserControl defined in TextMoveCircle.xaml")]
  public partial class TextMoveCircle: UserControl, IComponentConnector {

    /// <summary>
    /// Set on the first InitializeComponent call, so a repeated call does not inject the XAML a
    /// second time.
    /// </summary>
    private bool __components_initialized;

    /// <summary>
    /// Gets the Polygon named polygon23
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Polygon named polygon23")]
    public Polygon polygon23 {
      get {
        // Looks the element up by name on every get; no field keeps it, so reading the property
        // before the XAML is injected finds nothing to return.
        return FsXaml.MemberAccessor.GetNamedMember<Polygon>(this, @"polygon23");
      }
    }

    /// <summary>
    /// Gets the Polygon named polygon19
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Polygon named polygon19")]
    public Polygon polygon19 {
      get {
        return FsXaml.MemberAccessor.GetNamedMember<Polygon>(this, @"polygon19");
      }
    }

    /// <summary>
    /// Gets the Rectangle named rect15
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Rectangle named rect15")]
    public Rectangle rect15 {
      get {
        return FsXaml.MemberAccessor.GetNamedMember<Rectangle>(this, @"rect15");
      }
    }

    /// <summary>
    /// Gets the Polygon named polygon13
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Polygon named polygon13")]
    public Polygon polygon13 {
      get {
        return FsXaml.MemberAccessor.GetNamedMember<Polygon>(this, @"polygon13");
      }
    }

    /// <summary>
    /// Gets the Polygon named polygon9
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Polygon named polygon9")]
    public Polygon polygon9 {
      get {
        return FsXaml.MemberAccessor.GetNamedMember<Polygon>(this, @"polygon9");
      }
    }

    /// <summary>
    /// Gets the Rectangle named rect5
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Rectangle named rect5")]
    public Rectangle rect5 {
      get {
        return FsXaml.MemberAccessor.GetNamedMember<Rectangle>(this, @"rect5");
      }
    }

    /// <summary>
    /// Gets the Canvas named Layer_1
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Canvas named Layer_1")]
    public Canvas Layer_1 {
      get {
        return FsXaml.MemberAccessor.GetNamedMember<Canvas>(this, @"Layer_1");
      }
    }

    /// <summary>
    /// Gets the Ellipse named circleEllipse
    /// </summary>
    [TypeProviderXmlDoc(@"Gets the Ellipse named circleEllipse")]
    public Ellipse circleEllipse {
      get {
        return FsXaml.MemberAccessor.GetNamedMember<Ellipse>(this, @"circleEllipse");
      }
    }

    /// <summary>
    /// Loads TextMoveCircle.xaml into this instance at most once; the named-member properties above
    /// depend on this having run.
    /// </summary>
    void IComponentConnector.InitializeComponent() {
      if ((this.__components_initialized == false)) {
        this.__components_initialized = true;
        InjectXaml.@from("TextMoveCircle.xaml", true, this);
      }
    }

    /// <summary>
    /// Empty body, so nothing is wired by connection id; elements are reached only through the
    /// named lookups.
    /// </summary>
    void IComponentConnector.Connect(int connectionId, Object target) {
    }

    /// <summary>
    /// Runs the explicit interface method so the XAML is in place as soon as construction ends.
    /// </summary>
    public TextMoveCircle() {
      ((IComponentConnector)this).InitializeComponent();

    }

  }

  /// <summary>
  /// Immutable record of text, pen size, position and colour; equality and hashing cover all four
  /// fields, so two items with the same values are equal even as different instances.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class TextItem: IEquatable<TextItem>, IStructuralEquatable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string textValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly ViewModel.ViewModel.PenSize sizeValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly Point positionValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly ViewModel.ViewModel.Color colorValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Text {
      get {
        return this.textValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public ViewModel.ViewModel.PenSize Size {
      get {
        return this.sizeValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public Point Position {
      get {
        return this.positionValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public ViewModel.ViewModel.Color Color {
      get {
        return this.colorValue;
      }
    }

    public TextItem(string text, ViewModel.ViewModel.PenSize size, Point position, ViewModel.ViewModel.Color color) {
      this.textValue = text;
      this.sizeValue = size;
      this.positionValue = position;
      this.colorValue = color;
    }

    public override string ToString() {
      // Formats with the structured "%+A" pattern, which prints the record's field names and
      // values.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TextItem, string>>(new PrintfFormat<FSharpFunc<TextItem, string>, Unit, string, string, TextItem>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Folds the fields in the order colour, position, size, text; each step adds the constant, the
    /// field hash and the running value shifted left 6 and right 2, so the same values in other
    /// fields give different hashes.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if ((object)this != null) {
        int num = 0;
        // Colour and position hash through the passed comparer, while the text further down uses
        // string.GetHashCode and ignores it.
        num = -1640531527 + (this.colorValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Point>(comp, this.positionValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (this.sizeValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num1 = -1640531527;
        string text = this.textValue;
        int num2;
        // A null text adds 0, so a null text and any other text whose hash is 0 give the same hash
        // when the other fields match.
        if (text != null) {
          num2 = text.GetHashCode();
        } else {
          num2 = 0;
        }
        num = num1 + (num2 + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }

    public override sealed int GetHashCode() {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares text, then size, then position, then colour and returns false at the first field
    /// that differs; a non-TextItem obj gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      if ((object)this != null) {
        TextItem textItem = obj as TextItem;
        if (textItem != null) {
          int num;
          // Text is compared with string.Equals whatever comparer is passed, so the match is
          // ordinal and case-sensitive and two null texts count as equal.
          if (string.Equals(this.textValue, textItem.textValue)) {
            num = this.sizeValue.Equals(textItem.sizeValue, comp) ? 0 : 1;
          } else {
            num = 1;
          }
          if (num == 0) {
            int num1 = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Point>(comp, this.positionValue, textItem.positionValue) ? 0 : 1;
            if (num1 == 0) {
              return this.colorValue.Equals(textItem.colorValue, comp);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj != null ? false : true;
    }

    /// <summary>
    /// Same field order as the comparer overload but uses each field's own Equals; a null argument
    /// gives false.
    /// </summary>
    public bool Equals(TextItem obj) {
      if ((object)this != null) {
        if (obj != null) {
          int num;
          if (string.Equals(this.textValue, obj.textValue)) {
            num = this.sizeValue.Equals(obj.sizeValue) ? 0 : 1;
          } else {
            num = 1;
          }
          if (num == 0) {
            int num1 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Point>(this.positionValue, obj.positionValue) ? 0 : 1;
            return num1 == 0 ? this.colorValue.Equals(obj.colorValue) : false;
          }
          return false;
        }
        return false;
      }
      return obj != null ? false : true;
    }

    /// <summary>
    /// Hands off to the typed overload when obj is a TextItem; null and other types give false.
    /// </summary>
    public override sealed bool Equals(object obj) {
      TextItem textItem = obj as TextItem;
      if (textItem != null) {
        return this.Equals(textItem);
      }
      return false;
    }
  }

  /// <summary>
  /// Attaches a handler to the canvas's MouseEnter event; its partner below must receive the very
  /// same delegate instance for removal to take effect.
  /// </summary>
  [Serializable]
  internal sealed class CanvasMouseDownAdder : FSharpFunc<MouseEventHandler, Unit> {
    public Canvas previewCanvas;

    [DebuggerNonUserCode]
    internal CanvasMouseDownAdder(Canvas previewCanvas) {
      this.previewCanvas = previewCanvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate) {
      this.previewCanvas.MouseEnter += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class CanvasMouseDownRemover : FSharpFunc<MouseEventHandler, Unit> {
    public Canvas previewCanvas;

    [DebuggerNonUserCode]
    internal CanvasMouseDownRemover(Canvas previewCanvas) {
      this.previewCanvas = previewCanvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate) {
      this.previewCanvas.MouseEnter -= eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Adapts a curried two-argument F# function to the (sender, args) shape of MouseEventHandler;
  /// InvokeFast applies both arguments in a single call.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseEventCallbackWrapper {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

    public MouseEventCallbackWrapper(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback) {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, MouseEventArgs delegateArg1) {
      FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class MouseDownHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler> {
    [DebuggerNonUserCode]
    internal MouseDownHandlerFactory() {
    }

    public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback) {
      // Each call wraps the callback in a new object, so two calls with the same callback give two
      // distinct delegates; keep the returned one if it has to be removed later.
      return new MouseEventHandler(new MouseEventCallbackWrapper(callback).Invoke);
    }
  }

  /// <summary>
  /// Ignores the event data and pushes true, so subscribers to the subject see the pointer as
  /// inside the canvas.
  /// </summary>
  [Serializable]
  internal sealed class BehaviorFlagSetter : FSharpFunc<MouseEventArgs, Unit> {
    public BehaviorSubject<bool> subject;

    [DebuggerNonUserCode]
    internal BehaviorFlagSetter(BehaviorSubject<bool> subject) {
      this.subject = subject;
    }

    public override Unit Invoke(MouseEventArgs _arg1) {
      this.subject.OnNext(true);
      return null;
    }
  }

  /// <summary>
  /// Attaches to MouseLeave; with the enter adder above, the flag subject follows whether the
  /// pointer is over the canvas.
  /// </summary>
  [Serializable]
  internal sealed class CanvasMouseUpAdder : FSharpFunc<MouseEventHandler, Unit> {
    public Canvas previewCanvas;

    [DebuggerNonUserCode]
    internal CanvasMouseUpAdder(Canvas previewCanvas) {
      this.previewCanvas = previewCanvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate) {
      this.previewCanvas.MouseLeave += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class CanvasMouseUpRemover : FSharpFunc<MouseEventHandler, Unit> {
    public Canvas previewCanvas;

    [DebuggerNonUserCode]
    internal CanvasMouseUpRemover(Canvas previewCanvas) {
      this.previewCanvas = previewCanvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate) {
      this.previewCanvas.MouseLeave -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseCallbackWrapper {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

    public MouseCallbackWrapper(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback) {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, MouseEventArgs delegateArg1) {
      FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class MouseCallbackHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler> {
    [DebuggerNonUserCode]
    internal MouseCallbackHandlerFactory() {
    }

    public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback) {
      return new MouseEventHandler(new MouseCallbackWrapper(callback).Invoke);
    }
  }

  /// <summary>
  /// Pushes false on every call; paired with the setter, the subject's latest value is the most
  /// recent enter or leave.
  /// </summary>
  [Serializable]
  internal sealed class BehaviorFlagClearer : FSharpFunc<MouseEventArgs, Unit> {
    public BehaviorSubject<bool> subject;

    [DebuggerNonUserCode]
    internal BehaviorFlagClearer(BehaviorSubject<bool> subject) {
      this.subject = subject;
    }

    public override Unit Invoke(MouseEventArgs _arg2) {
      this.subject.OnNext(false);
      return null;
    }
  }

  [Serializable]
  internal sealed class PenSizeHandler : FSharpFunc<ViewModel.ViewModel.PenSize, Unit> {
    public Rectangle rect;

    [DebuggerNonUserCode]
    internal PenSizeHandler(Rectangle rect) {
      this.rect = rect;
    }

    public override Unit Invoke(ViewModel.ViewModel.PenSize size) {
      // Width and height scale with sizeToNum; for a value of 2 the width is 2 × 12 × 0.4 × 0.9375
      // = 9 and the height is 2 × 56 × 0.4 × 0.9375 × 1.2 = 50.4.
      this.rect.Width = sizeToNum(size) * 12 * 0.4 * (105.0 / 112.0);
      this.rect.Height = sizeToNum(size) * 56 * 0.4 * (105.0 / 112.0) * 1.2;
      return null;
    }
  }

  [Serializable]
  internal sealed class PenColorHandler : FSharpFunc<ViewModel.ViewModel.Color, Unit> {
    public Rectangle rect;

    [DebuggerNonUserCode]
    internal PenColorHandler(Rectangle rect) {
      this.rect = rect;
    }

    public override Unit Invoke(ViewModel.ViewModel.Color col) {
      // GetAsFrozen hands back a frozen copy, which WPF neither tracks for changes nor ties to one
      // thread.
      this.rect.Fill = ColorToBrush(col).GetAsFrozen() as Brush;
      return null;
    }
  }

  [Serializable]
  internal sealed class PenSizeLayoutUpdater : FSharpFunc<ViewModel.ViewModel.PenSize, Unit> {
    public TextBox textBox;
    public TextBlock textBlock;

    [DebuggerNonUserCode]
    internal PenSizeLayoutUpdater(TextBox textBox, TextBlock textBlock) {
      this.textBox = textBox;
      this.textBlock = textBlock;
    }

    public override Unit Invoke(ViewModel.ViewModel.PenSize size) {
      // Thickness is a struct, so the margin is copied, changed and assigned back; changing the
      // copy alone would leave the box where it was.
      Thickness margin = this.textBox.Margin;
      // -5 / 5 and -45 / 5 are integer divisions giving -1 and -9, so for a size value of 2 Left
      // is -3 and Top is -18.
      margin.Left = -5 / 5 * sizeToNum(size) - 1;
      margin.Top = -45 / 5 * sizeToNum(size);
      this.textBox.Margin = margin;
      this.textBlock.Margin = penSizeToMargin(size);
      return null;
    }
  }

  /// <summary>
  /// Attaches to TextChanged; the detacher below removes a handler only when given the same
  /// delegate instance.
  /// </summary>
  [Serializable]
  internal sealed class TextChangedAdder : FSharpFunc<TextChangedEventHandler, Unit> {
    public TextBox textBox;

    [DebuggerNonUserCode]
    internal TextChangedAdder(TextBox textBox) {
      this.textBox = textBox;
    }

    public override Unit Invoke(TextChangedEventHandler eventDelegate) {
      this.textBox.TextChanged += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class TextChangedDetacher : FSharpFunc<TextChangedEventHandler, Unit> {
    public TextBox textBox;

    [DebuggerNonUserCode]
    internal TextChangedDetacher(TextBox textBox) {
      this.textBox = textBox;
    }

    public override Unit Invoke(TextChangedEventHandler eventDelegate) {
      this.textBox.TextChanged -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class TextChangedCallbackWrapper {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback;

    public TextChangedCallbackWrapper(FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback) {
      this.callback = callback;
    }

    /// <summary>
    /// Passes sender and event args to the curried callback in one InvokeFast call.
    /// </summary>
    internal void Invoke(object delegateArg0, TextChangedEventArgs delegateArg1) {
      FSharpFunc<object, TextChangedEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class TextChangedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>>, TextChangedEventHandler> {
    [DebuggerNonUserCode]
    internal TextChangedHandlerFactory() {
    }

    public override TextChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback) {
      return new TextChangedEventHandler(new TextChangedCallbackWrapper(callback).Invoke);
    }
  }

  /// <summary>
  /// Keeps the text block and the TextItem stored in the text box's Tag in step with the typed
  /// text.
  /// </summary>
  [Serializable]
  internal sealed class TextBoxSyncHandler : FSharpFunc<TextChangedEventArgs, Unit> {
    public TextBox textBox;
    public TextBlock textBlock;

    [DebuggerNonUserCode]
    internal TextBoxSyncHandler(TextBox textBox, TextBlock textBlock) {
      this.textBox = textBox;
      this.textBlock = textBlock;
    }

    public override Unit Invoke(TextChangedEventArgs _arg3) {
      this.textBlock.Text = this.textBox.Text;
      // The Tag must already hold a TextItem for this unboxing to succeed.
      TextItem textItem = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<TextItem>(this.textBox.Tag);
      // TextItem is immutable, so a new record with the new text and the old size, position and
      // colour replaces the stored one.
      this.textBox.Tag = new TextItem(this.textBox.Text, textItem.sizeValue, textItem.positionValue, textItem.colorValue);
      return null;
    }
  }

  [Serializable]
  internal sealed class ColorRunUpdater : FSharpFunc<ViewModel.ViewModel.Color, Unit> {
    public Run textBefore;
    public Run selTxt;
    public Run textAfter;

    [DebuggerNonUserCode]
    internal ColorRunUpdater(Run textBefore, Run selTxt, Run textAfter) {
      this.textBefore = textBefore;
      this.selTxt = selTxt;
      this.textAfter = textAfter;
    }

    /// <summary>
    /// Text outside the selection takes the pen colour, while the selected run is set to contrast
    /// with it.
    /// </summary>
    public override Unit Invoke(ViewModel.ViewModel.Color col) {
      this.textBefore.Foreground = ColorToBrush(col).GetAsFrozen() as Brush;
      this.textAfter.Foreground = ColorToBrush(col).GetAsFrozen() as Brush;
      // Only red, green and blue are tested, so a pure white pen of any alpha shows the selection
      // in black and every other colour shows it in white.
      int isPureWhite = col.Red == 255 && col.Green == 255 && col.Blue == 255 ? 1 : 0;
      this.selTxt.Foreground = new SolidColorBrush(isPureWhite != 0 ? Colors.Black : Colors.White).GetAsFrozen() as Brush;
      return null;
    }
  }

  [Serializable]
  internal sealed class FocusColorUpdater : FSharpFunc<RoutedEventArgs, Unit> {
    public BehaviorSubject<ViewModel.ViewModel.Color> penColor;
    public TextBox textBox;
    public TextBlock textBlock;
    public IDisposable runsColouring;

    [DebuggerNonUserCode]
    internal FocusColorUpdater(BehaviorSubject<ViewModel.ViewModel.Color> penColor, TextBox textBox, TextBlock textBlock) {
      this.penColor = penColor;
      this.textBox = textBox;
      this.textBlock = textBlock;
    }

    /// <summary>
    /// Splits the box's text around its selection and shows the pieces in the text block;
    /// runsColouring lives across calls so that only the newest runs stay subscribed.
    /// </summary>
    public override Unit Invoke(RoutedEventArgs _arg4) {
      // With text "hello", SelectionStart 1 and SelectionLength 3 the runs read "h", "ell" and
      // "o"; a start of 0 or an empty selection gives an empty first or middle run.
      Run[] runArr = new Run[3]
        {
                    new Run((this.textBox.SelectionStart > 0 ? this.textBox.Text.Substring(0, this.textBox.SelectionStart) : "")),
                    new Run((this.textBox.SelectionLength > 0 ? this.textBox.Text.Substring(this.textBox.SelectionStart, this.textBox.SelectionLength) : "")),
                    null
        };
      int selectionStart = this.textBox.SelectionStart;
      // Covers the text from the end of the selection to the end of the string, and is empty when
      // the selection reaches the end.
      runArr[2] = new Run(this.textBox.Text.Substring(selectionStart + this.textBox.SelectionLength, this.textBox.Text.Length - (selectionStart + this.textBox.SelectionLength)));
      // A BehaviorSubject pushes its current value to a new subscriber straight away. The three
      // runs are therefore coloured before they are added to the block. The runs this call
      // replaces are no longer coloured.
      this.runsColouring?.Dispose();
      this.runsColouring = ObservableModule.subscribe<ViewModel.ViewModel.Color>(new ColorRunUpdater(runArr[0], runArr[1], runArr[2]), this.penColor);
      // The old inlines are removed before the three new runs are added, so the block shows only
      // the current split.
      this.textBlock.Inlines.Clear();
      this.textBlock.Inlines.AddRange(FSharpList<Run>.Cons(runArr[0], FSharpList<Run>.Cons(runArr[1], FSharpList<Run>.Cons(runArr[2], FSharpList<Run>.Empty))));
      return null;
    }
  }
}
