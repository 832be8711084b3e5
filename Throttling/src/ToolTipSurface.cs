/*
 * Builds a Grid overlay holding one hint control whose markup is loaded from ToolTip.xaml, and
 * returns it for the caller to place. Four boolean subjects record which shape tools have already
 * had their hint. A brush-mode subscription fades the hint in only while the matching flag is
 * false, then sets that flag on the control's dispatcher. A second subscription fills the hint's
 * three text parts from a localized string picked by brush mode and language. A third applies the
 * UI scale to the overlay.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Reactive.Subjects;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using static ViewModel.ViewModel;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FSharp.Control.Reactive;


public static partial class ToolTipSurface {
    [TypeProviderXmlDoc("UserControl defined in ToolTip.xaml")]
    public class ToolTop : UserControl, IComponentConnector
    {
        //Create getter properties with intellisense for FsXAML
        #region intellisense properties for control
        [TypeProviderXmlDoc("Gets the TextBlock named shiftTextBlock")]
        public TextBlock shiftTextBlock
        {
            // The lookup finds the element by name in the markup injected by InitializeComponent,
            // so it only resolves once the constructor has run.
            get { return FsXaml.MemberAccessor.GetNamedMember<TextBlock>(this, "shiftTextBlock"); }
        }
        [TypeProviderXmlDoc("Gets the Run named preShiftRun")]
        public Run preShiftRun
        {
            get { return FsXaml.MemberAccessor.GetNamedMember<Run>(this, "preShiftRun"); }
        }
        [TypeProviderXmlDoc("Gets the Run named postShiftRun")]
        public Run postShiftRun
        {
            get { return FsXaml.MemberAccessor.GetNamedMember<Run>(this, "postShiftRun"); }
        }
        [TypeProviderXmlDoc("Gets the Border named toolTip")]
        public Border toolTip
        {
            get { return FsXaml.MemberAccessor.GetNamedMember<Border>(this, "toolTip"); }
        }
        #endregion

        /// <summary>
        /// Guards against injecting the markup twice if InitializeComponent is called again.
        /// </summary>
        private bool __components_initialized;

        public ToolTop()
        {
            ((IComponentConnector)this).InitializeComponent();
        }

        void IComponentConnector.InitializeComponent()
        {
            if (!__components_initialized) {
                __components_initialized = true;
                FsXaml.InjectXaml.@from("ToolTip.xaml", true, this);
            }
        }

        /// <summary>
        /// Left empty, so no element events or fields are wired here; named parts are reached
        /// through the getters above.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }
    }

    /// <summary>
    /// Queues the function on the control's dispatcher and returns at once; the returned operation
    /// is dropped, so callers never wait for it or see its errors.
    /// </summary>
    internal static void InvokeOnUiThread(ToolTop toolTip, FSharpFunc<Unit, Unit> func){
        var __ = toolTip.Dispatcher.InvokeAsync(new Action(() => { func.Invoke(null); }));
    }

    /// <summary>
    /// Fades the hint in, keeps it a few seconds for reading, and fades it out again: nothing
    /// else hides it, and its text follows the brush mode afterwards.
    /// </summary>
    internal static void ShowToolTip(ToolTop toolTip, Unit unitVar)
    {
        // Key frames are absolute times from the start: opacity rises to 1 by 300 ms, holds at 1
        // until 4 s, then falls linearly to 0 by 4.5 s.
        var fade = new DoubleAnimationUsingKeyFrames();
        fade.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300))));
        fade.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.0))));
        fade.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.5))));
        // Starting a new animation replaces any running one on Opacity, so reselecting a tool
        // restarts the 4.5 s cycle from the current opacity.
        toolTip.BeginAnimation(UIElement.OpacityProperty, fade);
    }

    public static Grid createToolTipSurface(BehaviorSubject<bool> lineToolWasShown,
                                            BehaviorSubject<bool> ellipseToolWasShown,
                                            BehaviorSubject<bool> rectangleToolWasShown,
                                            BehaviorSubject<bool> arrowToolWasShown,
                                            BehaviorSubject<BrushMode> brushMode,
                                            BehaviorSubject<Lang> lang,
                                            BehaviorSubject<double> uiScale)
        {
        // set up tool tip
        var toolTip = new ToolTop();
        // This base value keeps the hint invisible until the first animation runs.
        toolTip.Opacity = 0;    // Initially hidden


        // show the tool tip once for each shape tool
        var __ =
            ObservableModule.subscribe(FSharpFunc<BrushMode, Unit>.FromConverter(mode =>
            {
                // Modes other than these four shapes fall through and show nothing.
                switch (mode.Tag) {
                    case BrushMode.Tags.Line:
                        if (lineToolWasShown.Value == false) {
                            ShowToolTip(toolTip, null);
                            // The flag is set later on the dispatcher rather than inline, so the
                            // hint has already started before the flag records it.
                            InvokeOnUiThread(toolTip, FSharpFunc<Unit, Unit>.FromConverter(_ => { lineToolWasShown.OnNext(true); return null; }));
                        }
                        break;
                    case BrushMode.Tags.Ellipse:
                        if (ellipseToolWasShown.Value == false) {
                            ShowToolTip(toolTip, null);
                            InvokeOnUiThread(toolTip, FSharpFunc<Unit, Unit>.FromConverter(_ => { ellipseToolWasShown.OnNext(true); return null; }));
                        }
                        break;
                    case BrushMode.Tags.Rectangle:
                        if (rectangleToolWasShown.Value == false) {
                            ShowToolTip(toolTip, null);
                            InvokeOnUiThread(toolTip, FSharpFunc<Unit, Unit>.FromConverter(_ => { rectangleToolWasShown.OnNext(true); return null; }));
                        }
                        break;
                    case BrushMode.Tags.Arrow:
                        if (arrowToolWasShown.Value == false) {
                            ShowToolTip(toolTip, null);
                            InvokeOnUiThread(toolTip, FSharpFunc<Unit, Unit>.FromConverter(_ => { arrowToolWasShown.OnNext(true); return null; }));
                        }
                        break;
                    }
                return null;
                }), brushMode
            );

        // set tooltip text
        var __2 =
            ObservableModule.subscribe(FSharpFunc<Tuple<BrushMode, FSharpFunc<FSharpList<Tuple<Lang, string>>, string>>, Unit>.FromConverter(tupledArg => {
                var mode = tupledArg.Item1;
                var strings = tupledArg.Item2;
                FSharpList<Tuple<Lang, string>> items;
                // Any mode other than Line, Ellipse or Rectangle, including non-shape modes, gets
                // the arrow text.
                switch (mode.Tag) {
                    case BrushMode.Tags.Line:
                        items = UIStrings.Strings.shapesurface_holdshiftline;
                        break;
                    case BrushMode.Tags.Ellipse:
                        items = UIStrings.Strings.shapesurface_holdshiftellipse;
                        break;
                    case BrushMode.Tags.Rectangle:
                        items = UIStrings.Strings.shapesurface_holdshiftrectangle;
                        break;
                    default:
                        items = UIStrings.Strings.shapesurface_holdshiftarrow;
                        break;
                    }
                // The localized string must hold at least two '*' marks, or str[1] or str[2]
                // throws. For example, "Hold *Shift* to snap" splits into "Hold ", "Shift" and "
                // to snap".
                var str = strings.Invoke(items).Split('*');
                var preString = str[0];
                var shiftString = str[1];
                var postString = str[2];
                toolTip.preShiftRun.Text = preString;
                toolTip.shiftTextBlock.Text = shiftString;
                toolTip.postShiftRun.Text = postString;
                return null;
            }), ObservableModule.combineLatest(brushMode, UIUtils.langMap(lang)));

        // scale tool
        var transform = new ScaleTransform();
        var __3 =
            ObservableModule.subscribe(FSharpFunc<double, Unit>.FromConverter(scale => {
                // X and Y get the same value, so the hint scales uniformly.
                transform.ScaleX = scale;
                transform.ScaleY = scale;
                return null;
            }), uiScale);

        //Create root canvas that will contain tooltip
        var rootCanvas = new Grid();
        // Hit testing is off so the overlay never takes mouse input from the content beneath it.
        rootCanvas.IsHitTestVisible = false;
        // A LayoutTransform, unlike a RenderTransform, changes the measured size, so the Grid's
        // layout grows and shrinks with the scale.
        rootCanvas.LayoutTransform = transform;
        var __4 = rootCanvas.Children.Add(toolTip);
        return rootCanvas;
    }
}
