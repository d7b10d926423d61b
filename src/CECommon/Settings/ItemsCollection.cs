/*
 * Global registry of named items, with one list per item type shared by all callers;
 * LocatorsCollection, for example, uses the BaseLocator list.
 */
using CECommon.Interfaces;

namespace CECommon.Settings
{
    public class ItemsCollection<T> where T : class, INamedItem
    {
        private static readonly List<T> items = new List<T>();

        /// <summary>
        /// Returns the first item with the given id, or null when there is none.
        /// </summary>
        public static T GetItem(Guid id)
        {
            return items.FirstOrDefault(p => p.Id == id);
        }

        public static void AddItemGlobal(T item, bool keepId)
        {
            if (!keepId)
            {
                item.Id = Guid.NewGuid();
            }
            else
            {
                string name = item.Name;
                // When the id is kept, a name clash with another item is resolved by renaming:
                // "Invoice" becomes "Invoice (2)", or "Invoice (3)" if that name is taken too.
                for (int i = 2; items.Any(p => p.Id != item.Id && p.Name == item.Name); i++)
                {
                    item.Name = name + " (" + i + ")";
                }
            }
            items.Add(item);
        }

        public static void ReplaceItemGlobal(T item)
        {
            // Every item with the same id is removed before the new one is added, so the
            // replacement goes to the end of the list.
            items.RemoveAll(p => p.Id == item.Id);
            items.Add(item);
        }
    }
}
