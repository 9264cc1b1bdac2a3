// Stand-in for Silverlight's XAML reader behind Application.LoadComponent: builds what a .xaml file, copied beside the app, says.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Controls;

namespace System.Windows
{
	internal static class Xaml
	{
		internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
		private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		internal static XElement Read(Uri uri)
		{
			return XDocument.Load(Path.Combine(AppContext.BaseDirectory, uri.OriginalString.TrimStart('/'))).Root;
		}

		internal static void Load(object component, Uri uri)
		{
			Fill(component, Read(uri), component);
		}

		internal static object To(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
			{
				return value;
			}
			if (value is string text)
			{
				return type == typeof(Uri) ? new Uri(text, UriKind.Relative) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		private static Type TypeOf(XName name)
		{
			// A clr-namespace mapping is read only for its namespace part; any assembly= part is
			// ignored and the type is searched in the assemblies already loaded, where the XAML
			// reader loads the named assembly.
			var space = name.Namespace == Presentation ? "System.Windows.Controls" : name.NamespaceName.Split(':', ';')[1];
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(space + "." + name.LocalName)).FirstOrDefault(t => t != null)
				?? throw new InvalidOperationException("XAML: no type " + name);
		}

		private static PropertyInfo Property(object target, string name)
		{
			return target.GetType().GetProperty(name) ?? throw new InvalidOperationException("XAML: " + target.GetType().Name + " has no " + name);
		}

		private static object Create(XElement element, object component)
		{
			var target = Activator.CreateInstance(TypeOf(element.Name));
			Fill(target, element, component);
			return target;
		}

		private static void Fill(object target, XElement element, object component)
		{
			foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class"))
			{
				var name = attribute.Name.LocalName;
				var value = attribute.Value;
				var member = target.GetType().GetEvent(name);
				if (attribute.Name == X + "Name")
				{
					((FrameworkElement)component).Names[value] = target;
				}
				else if (name.Contains('.'))
				{
					// An attached property, such as Grid.Row.
					var owner = attribute.Name.Namespace == XNamespace.None ? Presentation : attribute.Name.Namespace;
					var setter = TypeOf(owner + name.Split('.')[0]).GetMethod("Set" + name.Split('.')[1]);
					setter.Invoke(null, new[] { target, To(value, setter.GetParameters()[1].ParameterType) });
				}
				else if (member != null)
				{
					member.AddEventHandler(target, Delegate.CreateDelegate(member.EventHandlerType, component, value));
				}
				else if (value.StartsWith("{Binding "))
				{
					((FrameworkElement)target).Bindings[Property(target, name)] = value.Substring(9).TrimEnd('}').Trim();
				}
				else
				{
					// Other markup extensions, such as StaticResource, reach here as plain text
					// for the type converter, where the XAML reader would resolve them.
					var property = Property(target, name);
					property.SetValue(target, To(value, property.PropertyType));
				}
			}
			foreach (var child in element.Elements())
			{
				var dot = child.Name.LocalName.IndexOf('.');
				var property = dot < 0 ? null : Property(target, child.Name.LocalName.Substring(dot + 1));
				if (property == null)
				{
					// The content: a panel's children, or else the Content.
					if (target is Grid grid)
					{
						grid.Children.Add((UIElement)Create(child, component));
					}
					else
					{
						Property(target, "Content").SetValue(target, Create(child, component));
					}
				}
				else if (property.GetValue(target) is IList list)
				{
					foreach (var item in child.Elements())
					{
						list.Add(Create(item, component));
					}
				}
				else
				{
					property.SetValue(target, Create(child.Elements().Single(), component));
				}
			}
		}
	}
}
