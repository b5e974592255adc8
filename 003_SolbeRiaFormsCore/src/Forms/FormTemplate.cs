/*
 * Holds a named form's fields in a dictionary keyed by field Id, so lookup by id is direct while
 * the enabled-state check scans the enabled fields. Assigning Fields replaces the whole set. The
 * constructor starts with an empty dictionary so the getters work before any assignment.
 */
using System.Collections.Generic;
using System.Linq;
using SolbeRia.Forms.Core.Fields;

namespace SolbeRia.Forms.Core.Forms
{
    /// <summary>
    /// Default implementation of <see cref="IFormTemplate" />.
    /// </summary>
    public class FormTemplate : IFormTemplate
    {
        #region IFormTemplate

        /// <summary>
        /// Protected storage for the fields.
        /// </summary>
        protected Dictionary<string, IField> _fields;

        /// <see cref="IFormTemplate.Name" />
        public virtual string Name { get; set; }

        /// <see cref="IFormTemplate.Fields" />
        public virtual IEnumerable<IField> Fields
        {
            get { return _fields.Values; }
            // ToDictionary throws on two fields with the same Id or on a null Id, and the previous
            // fields then stay in place.
            set { _fields = value.ToDictionary(field => field.Id); }
        }

        /// <see cref="IFormTemplate.EnabledFields" />
        public virtual IEnumerable<IField> EnabledFields
        {
            // A new list is built on each read, so callers get a snapshot of the fields enabled at
            // that moment.
            get { return Fields.Where(f => f.IsEnabled).ToList(); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FormTemplate()
        {
            _fields = new Dictionary<string, IField>();
        }

        #endregion

        #region Methods

        /// <see cref="IFormTemplate.GetField(string)" />
        public virtual IField GetField(string fieldId)
        {
            // Throws KeyNotFoundException for an unknown id; the extension methods in
            // FormValuesExtensions call ContainsField first to avoid that.
            return _fields[fieldId];
        }

        /// <see cref="IFormTemplate.ContainsField(string)" />
        public virtual bool ContainsField(string fieldId)
        {
            return _fields.ContainsKey(fieldId);
        }

        /// <see cref="IFormTemplate.IsFieldEnabled(string)" />
        public virtual bool IsFieldEnabled(string fieldId)
        {
            // An unknown id and a disabled field both give false.
            return EnabledFields.Any(field => string.Equals(field.Id, fieldId));
        }

        #endregion
    }
}
