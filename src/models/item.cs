/*
 * Inventory entry identified by name, with a selection flag.
 */
namespace WhatRemains.models;

public class Item
{
    public string Name;
    public bool IsCurrentlySelected = false;
    
    public Item(string name)
    {
        Name = name;
    }
}
