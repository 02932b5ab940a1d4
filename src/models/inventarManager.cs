
/*
 * Keeps the collected items in one static list that all callers share. Items are added by
 * appending and removed by reference. Lookups upper-case the name they are given before comparing
 * it to the stored names, which interactableObject already upper-cases.
 */
namespace WhatRemains.models;

static class inventory
{
        public static List<Item> Inventory = new List<Item>();


        public static void AddItemToInventory(Item item)
        {
            Inventory.Add(item);
        }

        public static void RemoveItemFromInventory(Item item)
        {
            Inventory.Remove(item);
        }

        /// <summary>
        /// Returns the first item whose name matches; if none matches, returns the caller's current
        /// selection unchanged, which may be null.
        /// </summary>
        public static Item SelectItemFromInventoryByName(Item? currentSelectedItem,string NameOfTheItemToSwitch)
        {
            foreach (Item item in Inventory)
            {
                if (item.Name == NameOfTheItemToSwitch.ToUpper())
                {
                    return item;
                }
            }
            return currentSelectedItem;
        }
        
        public static int CountOfItemsInInventory()
        {
            return Inventory.Count;
        }
        
        /// <summary>
        /// Checks by name only, so a duplicate entry still gives true.
        /// </summary>
        public static bool DoesPlayerHaveItem(string nameOfTheItem)
        {
            foreach (Item item in Inventory)
            {
                if (item.Name == nameOfTheItem.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }
    
}
