/*
 * A label value holding text, an optional link and a type that defaults to plain text; a bare
 * string converts implicitly into such a label with no link.
 */
using JetBrains.Annotations;

namespace BatMobile.Services.Messager
{
	public struct MessageLabel
	{
	    public string Text { [UsedImplicitly] get; set; }
	    
		public string Link { [UsedImplicitly] get; set; }

        public MessageLabelType Type { get; set; }

	    public MessageLabel(string text, string link = null, MessageLabelType type = MessageLabelType.Text)
	    {
	        Text = text;
	        Link = link;
	        Type = type;
		}
		
		public static implicit operator MessageLabel(string s)
		{
			return new MessageLabel(s);
		}
	}
}
