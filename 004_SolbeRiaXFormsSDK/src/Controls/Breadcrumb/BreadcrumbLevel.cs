/*
 * A breadcrumb level with a fixed Id and Name and a changeable IsLast flag that raises a change
 * notification when it is set.
 */
using SolbeRia.XForms.SDK.Utils;

namespace SolbeRia.XForms.SDK.Controls.Breadcrumb
{
    /// <summary>
    /// One level of a breadcrumb path.
    /// </summary>
    public class BreadcrumbLevel : ObservableObject
    {
        private bool _isLast;

        public BreadcrumbLevel(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        public bool IsLast
        {
            get => _isLast;
            set
            {
                // The notification is raised even when the new value equals the old one.
                _isLast = value;
                OnPropertyChanged();
            }
        }
    }
}
