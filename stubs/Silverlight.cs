// Stand-in for the Silverlight runtime: the application model, a few elements and a small XAML loader.
namespace System.Windows
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Data;
    using System.Xml.Linq;

    public class Application
    {
        public event EventHandler<StartupEventArgs> Startup;

        public event EventHandler Exit;

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public FrameworkElement RootVisual { get; set; }

        public void Start()
        {
            this.Run(() => this.Startup?.Invoke(this, new StartupEventArgs()));
        }

        public void Shutdown()
        {
            this.Run(() => this.Exit?.Invoke(this, EventArgs.Empty));
        }

        // Runs a step, then what the dispatcher queued; an escaping exception goes to UnhandledException
        // and is thrown on unless a handler marked it Handled.
        public void Run(Action step)
        {
            for (var queue = Deployment.Current.Dispatcher.Queue; step != null; step = queue.Count > 0 ? queue.Dequeue() : null)
            {
                try
                {
                    step();
                }
                catch (Exception exception)
                {
                    var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
                    this.UnhandledException?.Invoke(this, args);
                    if (!args.Handled)
                    {
                        throw;
                    }
                }
            }
        }

        protected void InitializeComponent()
        {
            XamlLoader.Load(this);
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class Dispatcher
    {
        internal readonly Queue<Action> Queue = new Queue<Action>();

        /// <summary>
        /// Returns nothing and only queues the action, which runs when Application.Run drains the
        /// queue after its current step; Silverlight's BeginInvoke returns a DispatcherOperation
        /// and runs the action later on the UI thread.
        /// </summary>
        public void BeginInvoke(Action action)
        {
            this.Queue.Enqueue(action);
        }
    }

    public class DependencyObject
    {
    }

    public class FrameworkElement : DependencyObject
    {
        private object dataContext;

        /// <summary>
        /// Stays null until set, while Silverlight's Name defaults to an empty string;
        /// Host.Program.Walk relies on the null to tell unnamed elements apart.
        /// </summary>
        public string Name { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public object DataContext
        {
            get { return this.dataContext ?? this.Parent?.DataContext; }
            set { this.dataContext = value; }
        }
    }

    // Builds ClassName.xaml, embedded beside the class, onto the instance; bindings are read once the tree is done.
    internal class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private readonly List<Action> bindings = new List<Action>();
        private Assembly local;

        public static void Load(object root)
        {
            var loader = new XamlLoader { local = root.GetType().Assembly };
            loader.Fill(root, XElement.Load(loader.local.GetManifestResourceStream(root.GetType().Name + ".xaml")));
            loader.bindings.ForEach(bind => bind());
        }

        private object Create(XElement element)
        {
            var value = Activator.CreateInstance(this.Resolve(element.Name));
            this.Fill(value, element);
            return value;
        }

        private void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes().Where(attribute => !attribute.IsNamespaceDeclaration))
            {
                if (attribute.Name.Namespace == XNamespace.None || attribute.Name == XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml"))
                {
                    this.Set(target, target.GetType().GetProperty(attribute.Name.LocalName), attribute.Value);
                }
            }

            foreach (var child in element.Elements())
            {
                var parts = child.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    var owner = this.Resolve(child.Name.Namespace + parts[0]);
                    var value = this.Create(child.Elements().Single());
                    if (owner.IsInstanceOfType(target))
                    {
                        this.Set(target, owner.GetProperty(parts[1]), value);
                    }
                    else
                    {
                        owner.GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Invoke(null, new[] { target, value });
                    }
                }
                else
                {
                    var content = (FrameworkElement)this.Create(child);
                    content.Parent = (FrameworkElement)target;
                    if (target.GetType().GetProperty("Children")?.GetValue(target) is IList children)
                    {
                        children.Add(content);
                    }
                    else
                    {
                        target.GetType().GetProperty("Content").SetValue(target, content);
                    }
                }
            }
        }

        private void Set(object target, PropertyInfo property, object value)
        {
            var text = value as string;
            var binding = text != null && text.StartsWith("{Binding ") ? new Binding { Path = text[9..^1] } : null;
            if (binding != null && property.PropertyType != typeof(Binding))
            {
                this.bindings.Add(() => property.SetValue(target, binding.Evaluate(((FrameworkElement)target).DataContext)));
            }
            else
            {
                property.SetValue(target, binding ?? (text == null ? value : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text)));
            }
        }

        private Type Resolve(XName name)
        {
            var xmlns = name.NamespaceName == Presentation ? "clr-namespace:System.Windows.Controls;assembly=Stubs" : name.NamespaceName;
            var parts = xmlns["clr-namespace:".Length..].Split(";assembly=");
            return (parts.Length > 1 ? Assembly.Load(parts[1]) : this.local).GetType(parts[0] + "." + name.LocalName, true);
        }
    }
}

namespace System.Windows.Controls
{
    using System.Collections;
    using System.Collections.Generic;

    public class UserControl : FrameworkElement
    {
        public FrameworkElement Content { get; set; }

        protected void InitializeComponent()
        {
            XamlLoader.Load(this);
        }
    }

    public class Grid : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();
    }

    public class ItemsControl : FrameworkElement
    {
        private readonly Dictionary<object, FrameworkElement> containers = new Dictionary<object, FrameworkElement>();

        public IEnumerable ItemsSource { get; set; }

        public FrameworkElement ContainerFromItem(object item)
        {
            if (!this.containers.TryGetValue(item, out var container))
            {
                this.containers[item] = container = this.CreateContainer(item);
                container.Parent = this;
                container.DataContext = item;
            }

            return container;
        }

        protected virtual FrameworkElement CreateContainer(object item)
        {
            return new FrameworkElement();
        }
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
        public string Path { get; set; }

        /// <summary>
        /// Reads the one public property that Path names, giving null for a null source or an
        /// unknown name; Silverlight's Binding also follows dotted and indexed paths and keeps its
        /// target updated.
        /// </summary>
        internal object Evaluate(object source)
        {
            return source?.GetType().GetProperty(this.Path)?.GetValue(source);
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        // The page's script engine: the script goes to standard error, where a browser's console shows it.
        public object Eval(string code)
        {
            // Always returns null here, where Silverlight's Eval runs the script in the page and
            // returns its result.
            Console.Error.WriteLine(code);
            return null;
        }
    }
}

namespace System.Windows.Ink
{
    internal class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    internal class Storyboard
    {
    }
}
