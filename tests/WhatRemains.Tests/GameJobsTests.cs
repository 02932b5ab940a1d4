/*
 * Checks the game's interaction rules without a window. Each test builds objects from in-memory
 * box models and aims rays at them through the same hover loop the game uses. It then calls
 * Interact and checks the static inventory, dialog text, safe counters and ending flag. That state
 * is static and shared, so the constructor resets it before every test and test parallelization is
 * switched off for the whole assembly. Within a test, order matters: items, revealed objects and
 * entered digits carry over from one call to the next.
 */
using System.Numerics;
using Raylib_cs;
using WhatRemains.models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WhatRemains.Tests;

// Objekty se skladaji stejne jako v Program.Main (stejna jmena, priznaky a poradi Safe.Init),
// model je kvadr se dvema vrcholy v pameti, takze ma skutecny bounding box a nepotrebuje okno.
[Trait("Category", "NeedsRaylib")]
public class GameJobsTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this runs before every test; without it,
    /// items collected or digits entered in one test would leak into the next.
    /// </summary>
    public GameJobsTests()
    {
        inventory.Inventory.Clear();
        GameState.activeDialogText = "";
        interactableObject.TriggerEnding = false;
        Safe.DigitsEntered = 0;
        Safe.EnteredCombination = new int[] { 0, 0, 0 };
    }

    static Model Box(float x0, float y0, float z0, float x1, float y1, float z1)
    {
        // Two vertices and no triangles: the vertices serve only as opposite corners, so the
        // arguments are the min corner then the max corner, e.g. Box(0,0,0,1,1,1) is a unit cube.
        Mesh mesh = new Mesh(2, 0);
        mesh.AllocVertices();
        Span<Vector3> vertices = mesh.VerticesAs<Vector3>();
        vertices[0] = new Vector3(x0, y0, z0);
        vertices[1] = new Vector3(x1, y1, z1);
        return Raylib.LoadModelFromMesh(mesh);
    }

    /// <summary>
    /// The direction is normalized so hit distances compare in world units across objects; from and
    /// to must differ, otherwise the direction becomes NaN.
    /// </summary>
    static Ray Towards(Vector3 from, Vector3 to) => new Ray(from, Vector3.Normalize(to - from));

    // Stejne jako smycka v Program.Main: posledni zasah s nejmensi vzdalenosti vyhrava
    static interactableObject? Hovered(Ray ray, params interactableObject[] objects)
    {
        // closestDistance is passed by ref through every object, so each object's check starts
        // from the distance left by the ones before it; inactive objects are skipped and no hit
        // returns null.
        float closestDistance = float.MaxValue;
        interactableObject? hovered = null;
        foreach (interactableObject obj in objects)
        {
            if (!obj.isActive) continue;
            interactableObject? topHit = obj.GetClosestHit(ray, ref closestDistance);
            if (topHit != null) hovered = topHit;
        }
        return hovered;
    }

    static interactableObject Collect(string name, Model model)
    {
        // Like every object the tests collect, its fifth argument is true; interacting with no
        // item puts it into the inventory, where its name appears upper-cased (ZAVAZI).
        interactableObject obj = new interactableObject(name, Color.White, model, Color.Red, true, false);
        obj.Interact(null, true);
        return obj;
    }

    [Fact]
    public void Hover_AttachedButtonBeforeSafe_AndOnlyAnimatedOnceNeverHitNorUsed()
    {
        interactableObject safe = new interactableObject("safe", Color.White, Box(3, -2, -18, 5.5f, 0.5f, -16.4f), Color.Gray, false, true);
        interactableObject button5 = new interactableObject("button5", Color.Orange, Box(3.9f, -0.8f, -16.4f, 4.2f, -0.5f, -16.25f), Color.Red, false, false);
        safe.AttachedObjects.Add(button5);
        Ray throughSafeToButton = Towards(new Vector3(10, -0.65f, -16.45f), new Vector3(4, -0.65f, -16.45f)); // skrinka je bliz nez tlacitko
        // The ray enters the safe first (at x = 5.5, 4.5 units out), yet the attached button is
        // expected while active; deactivating the button makes the safe itself the hit.
        Assert.Same(button5, Hovered(throughSafeToButton, safe));
        button5.isActive = false;
        Assert.Same(safe, Hovered(throughSafeToButton, safe));

        interactableObject hodiny = new interactableObject("hodinyprovazky", Color.White, Box(-21, -2, -4, -19, 4, -3), Color.Red, false, false);
        // Along the ray the door comes first (z = -2.9, 12.9 units, against 13 for the clock at z
        // = -3), but it is expected never to be hit, so the clock wins and the door alone gives
        // null.
        interactableObject hodinyDvirka = new interactableObject("hodinyDvirka", Color.White, Box(-20.5f, -0.8f, -2.95f, -19.5f, 0.2f, -2.9f), Color.Red, 'Y', 1, 2, true);
        Ray atDoor = Towards(new Vector3(-20, -0.3f, 10), new Vector3(-20, -0.3f, -3));
        Assert.Same(hodiny, Hovered(atDoor, hodinyDvirka, hodiny));
        Assert.Null(Hovered(atDoor, hodinyDvirka));
        // Interacting with the door does not open it either.
        hodinyDvirka.Interact(null, true);
        Assert.False(hodinyDvirka.isOpened);
    }

    [Fact]
    public void Drawer_OpensAndWeightInsideIsCollected()
    {
        interactableObject suplikZavazi = new interactableObject("suplikZavazi", Color.White, Box(-9, -1, -6, -6, -0.8f, -4), Color.Gray, 'Z', 1.5f, 2, false);
        interactableObject zavazi = new interactableObject("zavazi", Color.Beige, Box(-7.8f, -0.8f, -5.4f, -7.2f, -0.2f, -4.8f), Color.White, true, false);
        suplikZavazi.AttachedObjects.Add(zavazi);
        // Straight down at x = -7.5, z = -5.1, the weight's top (y = -0.2, 5.2 units) lies above
        // the drawer's (y = -0.8, 5.8 units), yet the closed drawer is expected, so contents
        // become hittable only after opening.
        Ray fromAbove = Towards(new Vector3(-7.5f, 5, -5.1f), new Vector3(-7.5f, -1, -5.1f));

        Assert.Same(suplikZavazi, Hovered(fromAbove, suplikZavazi));
        suplikZavazi.Interact(null, false);
        Assert.True(suplikZavazi.isOpened);

        interactableObject? hovered = Hovered(fromAbove, suplikZavazi);
        Assert.Same(zavazi, hovered);
        // Collecting deactivates the object, adds it to the inventory and sets dialog text
        // announcing the new item.
        hovered!.Interact(null, false);
        Assert.False(zavazi.isActive);
        Assert.True(inventory.DoesPlayerHaveItem("zavazi"));
        Assert.Contains("new item", GameState.activeDialogText);
    }

    [Fact]
    public void Inventory_KeepsCollectionOrderAndSelectsByName()
    {
        Collect("zavazi", Box(0, 0, 0, 1, 1, 1));
        Collect("safefilmroll", Box(0, 0, 0, 1, 1, 1));
        Collect("kolecko", Box(0, 0, 0, 1, 1, 1));

        // Names are stored upper-cased in pickup order, while the lookups below accept lower case.
        Assert.Equal(new[] { "ZAVAZI", "SAFEFILMROLL", "KOLECKO" }, inventory.Inventory.Select(i => i.Name));
        Item current = inventory.Inventory[1];
        // A matching name returns that item; an unknown name leaves the current selection
        // unchanged.
        Assert.Same(inventory.Inventory[2], inventory.SelectItemFromInventoryByName(current, "kolecko"));
        Assert.Same(current, inventory.SelectItemFromInventoryByName(current, "kniha"));

        // Removing the first item drops the count from three to two, and it is no longer reported.
        inventory.RemoveItemFromInventory(inventory.Inventory[0]);
        Assert.Equal(2, inventory.CountOfItemsInInventory());
        Assert.False(inventory.DoesPlayerHaveItem("ZAVAZI"));
    }

    [Fact]
    public void Clock_TakesSelectedWeightOnlyWithBook_AndRevealsPhoto()
    {
        interactableObject hodiny = new interactableObject("hodinyprovazky", Color.White, Box(-21, -2, -4, -19, 4, -3), Color.Red, false, false);
        // The replacement clock stays inactive until the clock takes the weight.
        hodiny.ObjectToReveal = new interactableObject("hodinyProvazkyZavazi", Color.White, Box(-21, -1.5f, -4, -19, 4.5f, -3), Color.White, 'Y', -0.5f, 1f, true);
        hodiny.ObjectToReveal.isActive = false;
        interactableObject hodinyDvirka = new interactableObject("hodinyDvirka", Color.White, Box(-20.5f, -0.8f, -2.95f, -19.5f, 0.2f, -2.9f), Color.Red, 'Y', 1, 2, true);
        hodiny.SecondObjectToReveal = hodinyDvirka;
        interactableObject hodinyVzpominka = new interactableObject("hodinyvzpominka", Color.Yellow, Box(-20.2f, -0.6f, -2.9f, -19.8f, 0, -2.8f), Color.Yellow, true, false);
        hodinyVzpominka.isActive = false;
        hodiny.ThirdObjectToReveal = hodinyVzpominka;

        Collect("zavazi", Box(0, 0, 0, 1, 1, 1));
        Item weight = inventory.Inventory[0];

        // Neither the weight with false nor another item with true is accepted: nothing changes
        // and the weight stays in the inventory.
        hodiny.Interact(weight, false);          // bez knihy
        hodiny.Interact(new Item("BLANK"), true); // zavazi neni vybrane
        Assert.True(hodiny.isActive);
        Assert.False(hodinyVzpominka.isActive);
        Assert.True(inventory.DoesPlayerHaveItem("zavazi"));

        // Only the weight with true succeeds: the clock deactivates, the weight is consumed, and
        // both the replacement clock and the memory turn on.
        hodiny.Interact(weight, true);
        Assert.False(hodiny.isActive);
        Assert.Empty(inventory.Inventory);
        Assert.True(hodiny.ObjectToReveal.isActive);
        Assert.True(hodinyVzpominka.isActive);
        // The ray ends inside the memory's box; the original clock is inactive and skipped, and
        // the memory lies in front of the replacement clock (z = -2.8 against -3), so the memory
        // is expected.
        Ray atClock = Towards(new Vector3(-16, 2, 10), new Vector3(-20, -0.3f, -2.85f));
        Assert.Same(hodinyVzpominka, Hovered(atClock, hodiny, hodiny.ObjectToReveal, hodinyDvirka, hodinyVzpominka));
    }

    [Fact]
    public void Safe_ButtonsEnterCode_WrongCodeResets_RightCodeOpensDoor()
    {
        interactableObject safeDvirka = new interactableObject("safedvirka", Color.White, Box(4.9f, -1.6f, -16.4f, 5.4f, -0.6f, -16.3f), Color.White, 'Y', 0.5f, 0.5f, false);
        safeDvirka.isMovable = false;
        var buttons = Enumerable.Range(0, 10).Select(k => new interactableObject("button" + k, Color.Orange, Box(0, 0, 0, 1, 1, 1), Color.Red, false, false)).ToArray();
        var crosses = Enumerable.Range(1, 3).Select(k => new interactableObject("cross" + k, Color.White, Box(0, 0, 0, 1, 1, 1), Color.White, false, false)).ToArray();
        interactableObject safeMedal = new interactableObject("safevzpominka", Color.Yellow, Box(4.95f, -1.55f, -16.25f, 5.15f, -1.25f, -16.2f), Color.Yellow, true, false);
        safeMedal.isActive = false;
        interactableObject safeFilmRoll = new interactableObject("safefilmroll", Color.White, Box(4.95f, -1, -16.25f, 5.35f, -0.7f, -16.2f), Color.Red, true, false);
        safeFilmRoll.isActive = false;
        // Init takes the door, the memory, the film roll and the three crosses in that order;
        // crosses[0] shows the first digit.
        Safe.Init(safeDvirka, safeMedal, safeFilmRoll, crosses[0], crosses[1], crosses[2]);

        // Each button enters the digit in its name: the first digit blackens cross one and the
        // second activates cross two; 5-1-8 is wrong, so every cross turns red and the count and
        // digits reset to zero.
        buttons[5].Interact(null, true);
        Assert.Equal(Color.Black, crosses[0].Color);
        Assert.False(crosses[1].isActive);
        Assert.False(crosses[2].isActive);
        buttons[1].Interact(null, true);
        Assert.True(crosses[1].isActive);
        buttons[8].Interact(null, true);
        Assert.All(crosses, c => Assert.Equal(Color.Red, c.Color));
        Assert.Equal(0, Safe.DigitsEntered);
        Assert.Equal(new[] { 0, 0, 0 }, Safe.EnteredCombination);
        Assert.False(safeDvirka.isOpened);

        // 5-5-8 is accepted: every cross turns green, the door opens and the memory turns on.
        buttons[5].Interact(null, true);
        buttons[5].Interact(null, true);
        Assert.Equal(Color.Black, crosses[1].Color);
        buttons[8].Interact(null, true);
        Assert.All(crosses, c => Assert.Equal(Color.Green, c.Color));
        Assert.True(safeDvirka.isOpened);
        Assert.True(safeMedal.isActive);

        // Both are then collected, in the order they are interacted with.
        safeMedal.Interact(null, true);
        safeFilmRoll.Interact(null, true);
        Assert.Equal(new[] { "SAFEVZPOMINKA", "SAFEFILMROLL" }, inventory.Inventory.Select(i => i.Name));
    }

    [Fact]
    public void Projector_NeedsFilmAndWheel_ThenStartsEnding()
    {
        interactableObject kamera = new interactableObject("kamera", Color.White, Box(-11, 6, -6, -9.5f, 7.2f, -5), Color.LightGray, false, false);
        interactableObject krabice = new interactableObject("krabice", Color.White, Box(-6, 6, -18, -4, 7, -16), Color.LightGray, false, true);
        interactableObject kolecko = new interactableObject("kolecko", Color.White, Box(-5.4f, 7, -17.4f, -4.6f, 7.3f, -16.6f), Color.LightGray, true, false);
        // The wheel sits on top of the box (y 7 to 7.3, above 6 to 7), so the ray from above hits
        // it first.
        Ray intoBox = Towards(new Vector3(-6.0f, 13.0f, -15.0f), new Vector3(-5.0f, 6.0f, -17.0f));
        Assert.Same(kolecko, Hovered(intoBox, krabice, kolecko));
        kolecko.Interact(null, true);
        // The wheel is collected before the film, so the wheel is Inventory[0] and the film
        // Inventory[1].
        Collect("safefilmroll", Box(0, 0, 0, 1, 1, 1));
        Item wheel = inventory.Inventory[0];
        Item film = inventory.Inventory[1];

        // An empty hand does nothing; the film is taken without starting the ending, and only the
        // wheel afterwards triggers it, consuming both items.
        kamera.Interact(null, true);
        kamera.Interact(film, true);
        Assert.True(kamera.hasFilm);
        Assert.False(interactableObject.TriggerEnding);

        kamera.Interact(wheel, true);
        Assert.True(interactableObject.TriggerEnding);
        Assert.Empty(inventory.Inventory);
    }
}
