using SyvoLor.SDK.Helpers.Types;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SyvoLor.SDK.Controls
{
	[Preserve(Conditional = true)]
	public class RectangleEventArgs : EventArgs
	{
		/// <summary>
		/// The protected setter lets only subclasses replace the rectangle after construction.
		/// </summary>
		public Rectangle Rectangle { get; protected set; }

		public RectangleEventArgs(Rectangle rectangle)
		{
			Rectangle = rectangle;
		}
	}
}
