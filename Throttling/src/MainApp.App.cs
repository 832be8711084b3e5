/*
 * Wraps F# string functions, and sets up a WPF application that changes how WPF handles DPI before
 * startup continues. StringFuncForwarder passes each call on to a wrapped string-to-string
 * function. CurriedStringFunc applies its outer curried function and wraps the resulting inner
 * function in a StringFuncForwarder. EpicPenApp uses reflection to write non-public static members
 * of HwndTarget and UIElement, and only then calls the base OnStartup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Microsoft.FSharp.Core;

public static partial class MainApp
{
    [Serializable]
    internal sealed class StringFuncForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunction;

        internal StringFuncForwarder(FSharpFunc<string, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(string value)
        {
            return InnerFunction.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunction;

        internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> outerFunction)
        {
            OuterFunction = outerFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> inner = OuterFunction.Invoke(value);
            // Each call returns a new forwarder, so callers receive the wrapper and not the inner
            // function object.
            return new StringFuncForwarder(inner);
        }
    }

    [Serializable]
    public class EpicPenApp : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Which branch runs depends on whether HwndTarget has a _setDpi field; both branches
            // end by setting ProcessDpiAwareness to 1.
            FieldInfo field = typeof(HwndTarget).GetField("_setDpi", BindingFlags.Static | BindingFlags.NonPublic);
            if (field != null)
            {
                field.SetValue(null, false);

                (typeof(HwndTarget)
                    .GetProperty("ProcessDpiAwareness", BindingFlags.Static | BindingFlags.NonPublic))
                    .SetValue(null, 1);
            }
            else
            {
                PropertyInfo prop = typeof(HwndTarget)
                    .GetProperty("ProcessDpiAwareness", BindingFlags.Static | BindingFlags.NonPublic);

                // The getter returns a generic type whose first type argument is the enum type, so
                // 1 is converted into that enum before it is assigned.
                Type resultType = prop.GetMethod.ReturnType.GenericTypeArguments[0];

                prop.SetValue(null, Enum.ToObject(resultType, 1));
            }

            field = typeof(UIElement).GetField("_setDpi", BindingFlags.Static | BindingFlags.NonPublic);
            field.SetValue(null, false);

            var pixelsDpiScaleX = (List<double>)typeof(UIElement).GetField("DpiScaleXValues", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Index 0 of each cached list now holds a scale of 1; the Y list gets the same insert.
            pixelsDpiScaleX.Insert(0, 1);

            var pixelsDpiScaleY = (List<double>)typeof(UIElement).GetField("DpiScaleYValues", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            pixelsDpiScaleY.Insert(0, 1);
            base.OnStartup(e);
        }
    }
}
