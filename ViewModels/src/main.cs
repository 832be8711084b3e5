/*
 * Declares factory types for the main window and the application, each built either from a named
 * XAML file or from an element that already exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using System.Security;
using System.Timers;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using FsXaml;

public static class main
{
	
	public sealed class MainWindow : XamlTypeFactory<Window>
	{
		public MainWindow()
			: base(null, "MainWindow.xaml")
		{
		}
    
		/// <summary>
		/// Hands the base the given window, with an empty name instead of a XAML file.
		/// </summary>
		public MainWindow(Window existingElement)
			: base(existingElement, "")
		{
		}
	}	
	
	public sealed class App : XamlAppFactory
	{
		public App()
			: base(null, "App.xaml")
		{
		}
    
		public App(Application existingElement)
			: base(existingElement, "")
		{
		}
	}	
	
}
