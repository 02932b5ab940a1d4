/*
 * Holds one room's data: its index, integer grid coordinates, color, four movement flags, two
 * position vectors and the objects placed in it. The constructor keeps the caller's movement array
 * by reference, and the object list starts empty.
 */
using System.Numerics;
using Raylib_cs;

namespace WhatRemains.models;

public class room
{
    public int RoomIndex;
    public int Xcord;
    public int Ycord;
    
    public  Color Color = new Color();
    public bool[] PossibleMovements = new bool[4];
    public List<interactableObject> allObjectsInRoom = new List<interactableObject>();
    public Vector3 Location = new Vector3();
    public Vector3 Target = new Vector3();
    
    public room(int roomIndex, int xcord, int ycord, Color color, bool[] possibleMovements, Vector3 location, Vector3 target)
    {
        RoomIndex = roomIndex;
        Xcord = xcord;
        Ycord = ycord;
        Color = color;
        PossibleMovements = possibleMovements;
        Location = location;
        Target = target;
    }
    
}
