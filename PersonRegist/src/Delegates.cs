/*
 * Declares delegate types whose signatures match WPF list events: check changes, routed menu
 * clicks, mouse double-clicks and selection changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace PersonRegist
{
    public delegate void PersonListCheckChange(object sender, EventArgs e);
    public delegate void MySelAsFilterMenuOnList(object sender, RoutedEventArgs e);
    public delegate void MyMouseDoubleClickOnList(object sender, System.Windows.Input.MouseButtonEventArgs e);
    public delegate void MySelectionChange(object sender, SelectionChangedEventArgs e);
}
