/*
 * Runs a three-digit combination lock. Each keypad press calls EnterNumber, which marks the next
 * indicator cross, stores the digit taken from the button's name, and after the third digit checks
 * the input through CheckEnteredCombination. A match turns all crosses green, makes the door
 * movable, calls its Interact and activates both rewards. A mismatch turns the crosses red and
 * clears the input. Init must run first, because every path through EnterNumber uses the stored
 * objects.
 */
namespace WhatRemains.models;

public static class Safe
{
    // Odkaz na dvirka trezoru, kontrolky zadanych cifer a odmeny uvnitr
    public static interactableObject Dvirka;
    public static interactableObject cross1;
    public static interactableObject cross2;
    public static interactableObject cross3;
    public static interactableObject Odmena1;
    public static interactableObject Odmena2;

    public static void Init(
        interactableObject dvirka,
        interactableObject odmena1,
        interactableObject odmena2,
        interactableObject c1,
        interactableObject c2,
        interactableObject c3
    )
    {
        Dvirka = dvirka;
        Odmena1 = odmena1;
        Odmena2 = odmena2;
        cross1 = c1;
        cross2 = c2;
        cross3 = c3;
    }

    /// <summary>
    /// Index of the next digit slot. Both outcomes of the third digit reset it to 0, so between
    /// calls it stays within 0 to 2 and the write into EnteredCombination stays in range.
    /// </summary>
    public static int DigitsEntered = 0; // Kolik cifer už hráč zadal (0 až 3)
    public static readonly int[] RightCombination = { 5, 5, 8 };
    public static int[] EnteredCombination = { 0, 0, 0 };

    /// <summary>
    /// The first press blackens cross1 and hides crosses 2 and 3. The second and third presses
    /// blacken and show them in turn. The stored digit is the button name's last character minus
    /// '0', so a name ending in '7' stores 7. Any other last character gives a value outside 0 to
    /// 9.
    /// </summary>
    public static void EnterNumber(interactableObject button)
    {
        if (DigitsEntered == 0)
        {
            cross1.Color = Raylib_cs.Color.Black;
            cross1.ColorHover = Raylib_cs.Color.Black;
            cross2.isActive = false;
            cross3.isActive = false;
        }

        if (DigitsEntered == 1)
        {
            cross2.Color = Raylib_cs.Color.Black;
            cross2.ColorHover = Raylib_cs.Color.Black;
            cross2.isActive = true;
        }

        if (DigitsEntered == 2)
        {
            cross3.Color = Raylib_cs.Color.Black;
            cross3.ColorHover = Raylib_cs.Color.Black;
            cross3.isActive = true;
        }

        // 1. Metoda vezme číslo z názvu tlačítka (např. "code5" nám dá char '5')
        char number = button.Name[button.Name.Length - 1];
        // 2. Uložení cifry => odečtením ASCII kódu '0' získáme číselnou hodnotu na pozici [DigitsEntered]
        EnteredCombination[DigitsEntered] = number - '0';
        // 3. Kolik číslic již je zadáno?
        DigitsEntered++;
        if (DigitsEntered == 3)
        {
            if (CheckEnteredCombination())
            {
                cross1.Color = Raylib_cs.Color.Green;
                cross1.ColorHover = Raylib_cs.Color.Green;
                cross2.Color = Raylib_cs.Color.Green;
                cross2.ColorHover = Raylib_cs.Color.Green;
                cross3.Color = Raylib_cs.Color.Green;
                cross3.ColorHover = Raylib_cs.Color.Green;
                Dvirka.isMovable = true;
                Dvirka.Interact(null, Dvirka.isMovable);
                Odmena2.isActive = true;
                Odmena1.isActive = true;
            }
            else
            {
                // Jestliže uživatel zadal špatný kód 
                cross1.Color = Raylib_cs.Color.Red;
                cross1.ColorHover = Raylib_cs.Color.Red;
                cross2.Color = Raylib_cs.Color.Red;
                cross2.ColorHover = Raylib_cs.Color.Red;
                cross3.Color = Raylib_cs.Color.Red;
                cross3.ColorHover = Raylib_cs.Color.Red;
                for (int i = 0; i < 3; i++)
                {
                    EnteredCombination[i] = 0;
                }

                DigitsEntered = 0;
            }
        }
    }

    /// <summary>
    /// Compares slot by slot and returns at the first mismatch. Only a match resets DigitsEntered
    /// here, and it leaves EnteredCombination as typed; the failure branch in EnterNumber does the
    /// clearing instead.
    /// </summary>
    public static bool CheckEnteredCombination()
    {
        for (int i = 0; i < 3; i++)
        {
            if (RightCombination[i] != EnteredCombination[i])
            {
                return false; // Pokud hráč zadal špatný kód
            }
        }

        DigitsEntered = 0;
        return true;
    }
}
