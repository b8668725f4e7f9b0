using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BrariVan.Core.BOM.Rules
{
    /// <summary>
    /// A list of policies.
    /// </summary>
    public class RulesPolicyCollection : List<RulesPolicy>
    {
        /// <summary>
        /// Sorts the policies in place by the named property; policies of equal value keep their order.
        /// </summary>
        public void ApplySort(string propertyName, ListSortDirection direction)
        {
            PropertyInfo property = typeof(RulesPolicy).GetProperty(propertyName);
            List<RulesPolicy> sorted = direction == ListSortDirection.Ascending
                ? this.OrderBy(policy => property.GetValue(policy)).ToList()
                : this.OrderByDescending(policy => property.GetValue(policy)).ToList();
            Clear();
            AddRange(sorted);
        }
    }
}
