/*
 * Checks the helpers that read and write one field's entry in a form's value bag, and the template
 * that finds fields by id. Each test builds a helper on a field and a fresh Values bag, then
 * writes through SetValue. It then checks the raw stored entry, the typed GetValue, the
 * ValueToString display text and the order that GetComparer gives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Fields.Lists.MultipleList;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.Forms.Core.Values;
using Xunit;

namespace BatMobile.Tests.FormsCore
{
    /// <summary>
    /// The value helpers of the form fields: get, set, compare and show a value.
    /// </summary>
    public class FieldValueHelperTests
    {
        /// <summary>
        /// A minimal IFormValues that is only a dictionary keyed by field id, so the tests can read
        /// stored entries and plant raw ones directly.
        /// </summary>
        private class Values : IFormValues
        {
            public IDictionary<string, object> FormValues { get; } = new Dictionary<string, object>();
        }

        /// <summary>
        /// Two options shared by the list tests: the helpers store an option's Id and show its
        /// Value.
        /// </summary>
        private static readonly IOptionWithId<string>[] Colours =
        {
            new StringOptionWithId { Id = "r", Value = "Red" },
            new StringOptionWithId { Id = "b", Value = "Blue" },
        };

        [Fact]
        public void ListHelperStoresIdAndShowsOption()
        {
            var helper = new StringListValueHelper(new StringListField { Id = "colour", Options = Colours });
            var first = new Values();
            var second = new Values();

            helper.SetValue(first, Colours[0]);
            helper.SetValue(second, Colours[1]);

            Assert.Equal("r", first.FormValues["colour"]);
            Assert.Same(Colours[0], helper.GetValue(first));
            Assert.Equal("Red", helper.ValueToString(first));
            // Blue sorts before Red even though Red is the first option, so the order does not
            // follow the options' position.
            Assert.True(helper.GetComparer().Compare(second, first) < 0);
            // A bag with no entry for the id gives null rather than throwing.
            Assert.Null(helper.GetValue(new Values()));
        }

        [Fact]
        public void MultipleListHelperKeepsStoredOrderAndDropsUnknownIds()
        {
            var helper = new MultipleStringListValueHelper(new MultipleStringListField { Id = "colours", Options = Colours });
            var values = new Values();

            helper.SetValue(values, new[] { Colours[0], Colours[1] });
            Assert.Equal("Red, Blue", helper.ValueToString(values));

            // Plants raw ids as a stored list: "x" matches no option and is dropped, and the known
            // ids keep their stored order.
            values.FormValues["colours"] = new List<string> { "b", "x" };
            Assert.Equal(new[] { "Blue" }, helper.GetValue(values).Select(o => o.Value));
            // A missing entry gives an empty sequence, not null.
            Assert.Empty(helper.GetValue(new Values()));
        }

        [Fact]
        public void DateHelperDefaultsToNullSortedFirst()
        {
            var helper = new DateValueHelper(new DateField { Id = "due" });
            var dated = new Values();
            helper.SetValue(dated, new DateTime(2024, 5, 1));

            // With no date stored, the display text is null rather than an empty string.
            Assert.Null(helper.ValueToString(new Values()));
            Assert.Equal(new DateTime(2024, 5, 1), helper.GetValue(dated));
            // A missing date compares below a set one, so undated entries sort first.
            Assert.True(helper.GetComparer().Compare(new Values(), dated) < 0);
        }

        [Fact]
        public void TemplateRefusesUnknownFieldsAndSkipsDisabledOnes()
        {
            var template = new FormTemplate { Fields = new IField[] { new DateField { Id = "due", IsEnabled = false } } };

            // An id that is not among the template's Fields throws ArgumentException for both
            // reading and writing.
            Assert.Throws<ArgumentException>(() => template.GetValue<DateTime?>(new Values(), "other"));
            Assert.Throws<ArgumentException>(() => template.SetValue(new Values(), "other", 1));
            Assert.False(template.IsFieldEnabled("due"));
            // A known but disabled field read from an empty bag gives null, not the
            // ArgumentException of an unknown id.
            Assert.Null(template.GetValue<DateTime?>(new Values(), "due"));
        }
    }
}
