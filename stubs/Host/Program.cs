// Stands in for the browser plug-in: starts App, prints the page, and takes typed lines in place of the mouse.
namespace Host
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using SilverlightApplication2;
    using Telerik.Windows.Controls;
    using Telerik.Windows.DragDrop;

    public static class Program
    {
        public static void Main()
        {
            var app = new App();
            app.Start();
            Print(app.RootVisual);
            for (string line; (line = Console.ReadLine()) != null;)
            {
                var words = line.Split(' ', 2);
                var elements = words.Skip(1).SelectMany(names => names.Split(" to ")).Select(name => Find(app.RootVisual, name)).ToList();
                if (elements.Count == 0 || elements.Contains(null))
                {
                    Console.WriteLine("Nothing on the page is named in: " + line);
                    continue;
                }

                app.Run(() =>
                {
                    if (words[0] == "select" && elements[0] is RadTreeViewItem { ParentTreeView: RadTreeView tree } item)
                    {
                        if (!tree.SelectedItems.Contains(item.Item))
                        {
                            tree.SelectedItems.Add(item.Item);
                        }
                    }
                    else if (elements.Count == 2 && words[0] is "drag" or "copy")
                    {
                        Console.WriteLine(DragDropManager.DoDragDrop(elements[0], elements[1], words[0] == "copy") ? "Dropped." : "Refused.");
                    }
                    else
                    {
                        Console.WriteLine("Type drag A to B, copy A to B or select A.");
                    }
                });
                Print(app.RootVisual);
            }

            app.Shutdown();
        }

        public static FrameworkElement Find(FrameworkElement page, string name)
        {
            return Walk(page, string.Empty).FirstOrDefault(shown => shown.Text == name).Element;
        }

        private static void Print(FrameworkElement page)
        {
            foreach (var shown in Walk(page, string.Empty))
            {
                Console.WriteLine(shown.Line);
            }
        }

        // A named control shows its x:Name, an item its text; an item with children is marked + collapsed, - expanded.
        private static IEnumerable<(FrameworkElement Element, string Text, string Line)> Walk(FrameworkElement element, string indent)
        {
            var children = element is UserControl page ? new List<FrameworkElement> { page.Content }
                : element is Grid grid ? grid.Children
                : (element as ItemsControl)?.ItemsSource?.Cast<object>().Select(((ItemsControl)element).ContainerFromItem).ToList() ?? new List<FrameworkElement>();
            var text = element.Name ?? (element.Parent is ItemsControl ? element.DataContext.ToString() : null);
            if (text != null)
            {
                var mark = element.Name != null || children.Count == 0 ? string.Empty : element is RadTreeViewItem { IsExpanded: true } ? "- " : "+ ";
                yield return (element, text, indent + mark + text);
                indent += "  ";
            }

            foreach (var shown in children.SelectMany(child => Walk(child, indent)))
            {
                yield return shown;
            }
        }
    }
}
