/*
 * Adds, removes or raises a routed event on a DependencyObject of any of the three WPF element
 * kinds, because each kind declares its own AddHandler, RemoveHandler and RaiseEvent and no common
 * base holds them. Each method tries the kinds in turn with an as-cast and calls the first match.
 * An object of none of these kinds, or null, is silently ignored.
 */
using System;
using System.Windows;

namespace Ixtevik.DTV_X.View.Utility
{
	/// <summary>
	/// UIElement・ContentElement・UIElement3D のどれでもルーティングイベントを扱う
	/// </summary>
	internal static class RoutedEventHelper
	{
		public static void AddHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
		{
			// The three kinds are separate branches of the WPF class tree, so at most one cast
			// succeeds and the order of the checks does not change the result.
			UIElement uiElement = element as UIElement;
			if (uiElement != null)
			{
				uiElement.AddHandler(routedEvent, handler);
				return;
			}
			ContentElement contentElement = element as ContentElement;
			if (contentElement != null)
			{
				contentElement.AddHandler(routedEvent, handler);
				return;
			}
			UIElement3D uiElement3D = element as UIElement3D;
			if (uiElement3D != null)
			{
				uiElement3D.AddHandler(routedEvent, handler);
			}
		}

		public static void RemoveHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
		{
			UIElement uiElement = element as UIElement;
			if (uiElement != null)
			{
				uiElement.RemoveHandler(routedEvent, handler);
				return;
			}
			ContentElement contentElement = element as ContentElement;
			if (contentElement != null)
			{
				contentElement.RemoveHandler(routedEvent, handler);
				return;
			}
			UIElement3D uiElement3D = element as UIElement3D;
			if (uiElement3D != null)
			{
				uiElement3D.RemoveHandler(routedEvent, handler);
			}
		}

		public static void RaiseEvent(DependencyObject target, RoutedEventArgs args)
		{
			UIElement uiElement = target as UIElement;
			if (uiElement != null)
			{
				uiElement.RaiseEvent(args);
				return;
			}
			ContentElement contentElement = target as ContentElement;
			if (contentElement != null)
			{
				contentElement.RaiseEvent(args);
				return;
			}
			UIElement3D uiElement3D = target as UIElement3D;
			if (uiElement3D != null)
			{
				uiElement3D.RaiseEvent(args);
			}
		}
	}
}
