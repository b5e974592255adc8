/*
 * Holds the label, icon and command for one audit tool button. The Label and Icon setters raise
 * change notifications so bound views refresh. The command is set at construction, and only
 * subclasses can replace it afterwards.
 */
namespace BatMobile.Site.Audit.Viewer
{
    using System.Windows.Input;
    using SolbeRia.XForms.SDK.Utils;

    public class AuditToolButtonViewModel : ObservableObject
	{
        #region Properties

        private string _label;
	    public string Label
	    {
	        get { return _label; }
	        set
	        {
	            _label = value;
	            OnPropertyChanged(nameof(Label));
	        }
	    }

	    private string _icon;
	    public string Icon
	    {
	        get { return _icon; }
	        set
	        {
	            _icon = value;
	            OnPropertyChanged(nameof(Icon));
	        }
	    }

	    public ICommand Command { get; protected set; }

	    #endregion

	    #region Constructor

	    public AuditToolButtonViewModel(ICommand command)
	    {
	        Command = command;
	    }

	    #endregion
	}
}
