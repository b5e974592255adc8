/*
 * Event arguments that carry one Xamarin.Forms Rectangle, set when they are constructed, though
 * subclasses can still reassign it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
	[Preserve(Conditional = true)]
	public class RectangleEventArgs : EventArgs
	{
		public Rectangle Rectangle { get; protected set; }

		public RectangleEventArgs(Rectangle rectangle)
		{
			Rectangle = rectangle;
		}
	}
}
