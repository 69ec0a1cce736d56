/*
 * Indexes ShopItemBalance entries by name for lookup.
 */
using System.Collections.Generic;

public class ShopBalance
{
    public Dictionary<string, ShopItemBalance> items;

    public ShopBalance(ShopItemBalance[] itemsList)
    {
        items = new Dictionary<string, ShopItemBalance>();
        for (int index = 0; index < itemsList.Length; index++)
        {
            AddItem(itemsList[index]);
        }
    }

    public void AddItem(ShopItemBalance item)
    {
        // With duplicate names the first item stays and later ones are ignored.
        if (!items.ContainsKey(item.name))
        {
            items.Add(item.name, item);
        }
    }

    public ShopItemBalance GetItem(string name)
    {
        // An unknown name returns null rather than throwing.
        if (items.ContainsKey(name))
        {
            return items[name];
        }
        return null;
    }
}
