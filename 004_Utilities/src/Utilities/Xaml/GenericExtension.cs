/*
 * A XAML markup extension that builds an instance of a closed generic type from a type name and
 * the type arguments given as its content. ProvideValue resolves the open type through the XAML
 * type resolver, closes it over the arguments and creates it with its parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections.ObjectModel;

//http://stackoverflow.com/questions/319774/bind-to-a-property-of-type-bool-in-wpf-with-xamlreader-parseis-this-a-bug-or-i
namespace Utilities.Xaml
{
	/// <summary>
	/// Lets type arguments be written as child elements, which fill TypeArguments.
	/// </summary>
	[ContentProperty("TypeArguments")]
	public class GenericExtension : MarkupExtension {
        public Collection<Type> TypeArguments {
            get {
                return _typeArguments;
            }
        }

        public string TypeName {
            get {
                return _typeName;
            }
            set {
                _typeName = value;
            }
        }

        readonly Collection<Type> _typeArguments = new Collection<Type>();
        string _typeName;

        public GenericExtension() { }
        public GenericExtension(string typeName) { TypeName = typeName; }

        public override object ProvideValue(IServiceProvider serviceProvider) {

            var xamlTypeResolver = serviceProvider.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver;
            if (xamlTypeResolver == null) throw new Exception("The Generic markup extension requires an IXamlTypeResolver service provider");

            // Appends the arity in CLR form: TypeName local:Pair with two arguments resolves
            // local:Pair`2.
            var genericType = xamlTypeResolver.Resolve(_typeName + "`" + TypeArguments.Count);
            var typeArguments = new Type[TypeArguments.Count];
            TypeArguments.CopyTo(typeArguments, 0);

            // An unresolved type yields null rather than an error.
            if (genericType != null)
            {
                Type closedType = genericType.MakeGenericType(typeArguments);

                return Activator.CreateInstance(closedType);
            }
            else return null;
        }
    }
}
