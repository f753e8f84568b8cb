/*
 * Supplies autocomplete suggestions from the shared item-name list: a pattern of zero or one
 * character returns the first 20 names, and a longer pattern returns every name that contains it,
 * ignoring case.
 */
using AutoComplete.provider;
using InventoryPlus.Library;

using System.Collections.Generic;
using System.Linq;

namespace InventoryPlus.Views {
        class ItemSuggestionProvider : AutoComplete.provider.IAutoCompleteDataProvider {
                public ItemSuggestionProvider() { }

                public IEnumerable<string> GetItems(string textPattern) {
                if(textPattern.Length<=1) {
                        return Utility.Instance.ItemsNameColl.Take(20);
                 }
                 else {
                        return Utility.Instance.ItemsNameColl.Where(s => s.ToUpper().Contains(textPattern.ToUpper()));
                 }
                }
        }
}
