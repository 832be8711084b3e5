// Stand-in for the FsXaml library (not served by any registry here): loads a XAML file that the
// calling program ships as an embedded resource (LogicalName = the file name) with WPF's XAML
// reader, onto an existing root object or into a new one, and finds its x:Name'd elements.
using System.Reflection;
using System.Windows;
using System.Xaml;
using WpfXamlReader = System.Windows.Markup.XamlReader;

namespace FsXaml
{
    internal static class XamlLoader
    {
        /// <summary>
        /// Reads the resource xamlFile of assembly onto root (a new root object when root is null) and
        /// returns the root. The x:Name'd elements are registered in a NameScope set on the root, where
        /// FrameworkElement.FindName looks for them.
        /// </summary>
        internal static object Load(Assembly assembly, string xamlFile, object root)
        {
            using (var stream = assembly.GetManifestResourceStream(xamlFile))
            using (var reader = new XamlXmlReader(stream, WpfXamlReader.GetWpfSchemaContext(),
                       new XamlXmlReaderSettings { LocalAssembly = assembly }))
            {
                var names = new NameScope();
                if (root is DependencyObject element)
                    NameScope.SetNameScope(element, names);
                var settings = new XamlObjectWriterSettings {
                    RootObjectInstance = root,
                    ExternalNameScope = names,
                    RegisterNamesOnExternalNamescope = true
                };
                using (var writer = new XamlObjectWriter(reader.SchemaContext, settings))
                {
                    XamlServices.Transform(reader, writer, false);
                    var result = writer.Result;
                    if (root == null && result is DependencyObject created)
                        NameScope.SetNameScope(created, names);
                    return result;
                }
            }
        }
    }

    public static class InjectXaml
    {
        /// <summary>
        /// Loads xamlFile, an embedded resource of root's assembly, onto root (the views' InitializeComponent).
        /// The callers always pass true as the second argument; the stand-in does not need it.
        /// </summary>
        public static void from(string xamlFile, bool _, object root)
        {
            XamlLoader.Load(root.GetType().Assembly, xamlFile, root);
        }
    }

    public static class MemberAccessor
    {
        /// <summary>The element named name in the XAML loaded onto owner.</summary>
        public static T GetNamedMember<T>(FrameworkElement owner, string name)
        {
            return (T)owner.FindName(name);
        }
    }

    /// <summary>
    /// Hands out the root of xamlFile, an embedded resource of the subclass's assembly, loaded when
    /// existing is null; otherwise existing itself.
    /// </summary>
    public class XamlTypeFactory<T> where T : class
    {
        public XamlTypeFactory(T existing, string xamlFile)
        {
            Root = existing ?? (T)XamlLoader.Load(GetType().Assembly, xamlFile, null);
        }

        public T Root { get; }
    }

    /// <summary>The application counterpart of XamlTypeFactory (App.xaml).</summary>
    public class XamlAppFactory : XamlTypeFactory<Application>
    {
        public XamlAppFactory(Application existing, string xamlFile)
            : base(existing, xamlFile)
        {
        }
    }
}
