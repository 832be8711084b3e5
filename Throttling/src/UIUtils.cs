using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;
using Color = System.Windows.Media.Color;

/// <summary>
/// Helpers shared by the overlay surfaces and the tools window: the text of a string key in the
/// chosen language, the hover/press state of a button-like element, and the UI colours.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class UIUtils
{
    /// <summary>
    /// Looks a key's table of (language, text) pairs up for the language it was made for.
    /// </summary>
    [Serializable]
    internal sealed class LangTextLookup : FSharpFunc<FSharpList<Tuple<Lang, string>>, string>
    {
        public Lang lang;

        [DebuggerNonUserCode]
        internal LangTextLookup(Lang lang) { this.lang = lang; }

        public override string Invoke(FSharpList<Tuple<Lang, string>> texts)
        {
            var lang = this.lang;
            return ListModule.Find(FSharpFunc<Tuple<Lang, string>, bool>.FromConverter(t => t.Item1.Equals(lang)), texts).Item2;
        }
    }

    [Serializable]
    internal sealed class LangToLookup : FSharpFunc<Lang, FSharpFunc<FSharpList<Tuple<Lang, string>>, string>>
    {
        [DebuggerNonUserCode]
        internal LangToLookup() { }

        public override FSharpFunc<FSharpList<Tuple<Lang, string>>, string> Invoke(Lang lang)
        {
            return new LangTextLookup(lang);
        }
    }

    /// <summary>
    /// A new lookup each time the language changes (and at once for the current one), so the
    /// subscribers re-read their texts.
    /// </summary>
    public static IObservable<FSharpFunc<FSharpList<Tuple<Lang, string>>, string>> langMap(BehaviorSubject<Lang> lang)
    {
        return ObservableModule.map(new LangToLookup(), lang);
    }

    /// <summary>Normal = 0, Hover = 1, MouseDown = 2.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class ButtonState
    {
        public static class Tags
        {
            public const int Normal = 0;
            public const int Hover = 1;
            public const int MouseDown = 2;
        }

        internal static readonly ButtonState _unique_Normal = new ButtonState(Tags.Normal);
        internal static readonly ButtonState _unique_Hover = new ButtonState(Tags.Hover);
        internal static readonly ButtonState _unique_MouseDown = new ButtonState(Tags.MouseDown);

        internal ButtonState(int tag) { this.Tag = tag; }

        public int Tag { get; }

        public static ButtonState Normal => _unique_Normal;
        public static ButtonState Hover => _unique_Hover;
        public static ButtonState MouseDown => _unique_MouseDown;

        public bool IsNormal => Tag == Tags.Normal;
        public bool IsHover => Tag == Tags.Hover;
        public bool IsMouseDown => Tag == Tags.MouseDown;
    }

    /// <summary>
    /// The element's state as the mouse moves over it, presses and releases it: Normal to start
    /// with and after the mouse leaves, Hover while over it, MouseDown while the left button is
    /// held on it.
    /// </summary>
    public static IObservable<ButtonState> UIElementToButtonsStateObv(UIElement element)
    {
        var enter = Observable.FromEventPattern<MouseEventHandler, MouseEventArgs>(h => element.MouseEnter += h, h => element.MouseEnter -= h).Select(_ => ButtonState.Hover);
        var leave = Observable.FromEventPattern<MouseEventHandler, MouseEventArgs>(h => element.MouseLeave += h, h => element.MouseLeave -= h).Select(_ => ButtonState.Normal);
        var down = Observable.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(h => element.MouseLeftButtonDown += h, h => element.MouseLeftButtonDown -= h).Select(_ => ButtonState.MouseDown);
        var up = Observable.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(h => element.MouseLeftButtonUp += h, h => element.MouseLeftButtonUp -= h).Select(_ => ButtonState.Hover);
        return Observable.Merge(enter, leave, down, up).StartWith(ButtonState.Normal);
    }

    public static class UIColors
    {
        public static readonly Color cyan = Colors.Cyan;
        public static readonly Color white = Colors.White;
        public static readonly Color black = Colors.Black;
    }

    [Serializable]
    internal sealed class ColorToBrush : FSharpFunc<Color, Brush>
    {
        public override Brush Invoke(Color col)
        {
            return new SolidColorBrush(col);
        }
    }

    public static FSharpFunc<Color, Brush> colToBrush => new ColorToBrush();
}
