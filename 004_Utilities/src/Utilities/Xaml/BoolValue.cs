/*
 * Exposes true and false as static readonly Boolean fields, so markup can reference them as
 * members and get real Boolean values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

//http://stackoverflow.com/questions/319774/bind-to-a-property-of-type-bool-in-wpf-with-xamlreader-parseis-this-a-bug-or-i

namespace Utilities.Xaml
{
    public static class BoolValue
    {
        public static readonly Boolean True = true;
        public static readonly Boolean False = false;
    }
}
