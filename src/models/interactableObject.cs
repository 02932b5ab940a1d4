/*
 * Holds the scene objects the player clicks on: some slide open and shut along one axis, others
 * stay put as collectibles, puzzle targets or close-up spots. Each frame, Update advances any
 * slide and Draw renders the object with or without its hover tint. GetClosestHit ray-tests an
 * object and its attached children, sharing a running closest distance by reference so the nearest
 * candidate wins. Interact changes state: it toggles a slide, moves a collectible into the shared
 * inventory, uses up the selected item for specific puzzles, or forwards dial buttons to Safe.
 * Attached children move by the same offset as their parent.
 */
using System.Numerics;
using Raylib_cs;


namespace WhatRemains.models;

public class interactableObject
{
    public string Name;
    public Color Color;
    public Color ColorHover;
    public Model ModelFromFile; // Unikátní 3D model místo Cube
    
    public bool isMovable;
    /// <summary>
    /// Either case of 'X', 'Y' or 'Z' is accepted; any other char leaves the target equal to
    /// Position, so the next Update finds zero distance and stops the motion at once.
    /// </summary>
    private char moveAxis;
    private float moveDistance;
    private float moveSpeed;
    private Vector3 targetPosition;
    public interactableObject? ObjectToReveal = null;
    public interactableObject? SecondObjectToReveal = null;
    public interactableObject? ThirdObjectToReveal = null;
    public bool hasCloseUp = false;
    public Vector3 closeUpPosition = Vector3.Zero;
    public Vector3 closeUpTarget = Vector3.Zero;
    public bool isCollectible = false;
    /// <summary>
    /// Such objects are never highlighted, never ray-hit and ignore Interact; they move only
    /// through RevealAndMove.
    /// </summary>
    public bool OnlyAnimatedOnce =  false;
    /// <summary>
    /// Static, so it is one flag shared by every instance; the camera puzzle sets it, and it is
    /// never cleared here.
    /// </summary>
    public static bool TriggerEnding;
    public bool isOpened = false;
    public Vector3 Position = Vector3.Zero;
    public bool isActive = true;
    public bool hasFilm = false;
    public bool hasWheel = false;
    /// <summary>
    /// Kept in model space; GetClosestHit offsets a copy by Position on each test.
    /// </summary>
    private BoundingBox baseBoundingBox; // Uložení původního rozměru modelu
    private bool isMoving = false;
    public List<interactableObject> AttachedObjects = new List<interactableObject>();
    public bool IsMoving = false;
    
    /// <summary>
    /// Constructor for sliding objects; the name is upper-cased so the later name checks ("KAMERA",
    /// "BUTTON"...) match whatever case the caller used.
    /// </summary>
    public interactableObject(string name, Color color, Model modelFromFile, Color colorHover, char moveAxis, float moveDistance, float moveSpeed, bool onlyAnimatedOnce = false)
    {
        Name = name.ToUpper();
        Color = color;
        ModelFromFile = modelFromFile;
        ColorHover = colorHover;
        this.moveAxis = moveAxis;
        this.moveDistance = moveDistance;
        this.moveSpeed = moveSpeed;
        isMovable = true;
        OnlyAnimatedOnce = onlyAnimatedOnce;
        
        // Uloží si velikost a tvar modelu pro střelbu paprskem (metoda .GetClosestHit)
        baseBoundingBox = Raylib.GetModelBoundingBox(ModelFromFile);
    }

    /// <summary>
    /// Constructor for static objects, which never slide; collectibles and close-up targets use
    /// this one.
    /// </summary>
    public interactableObject(string name, Color color, Model modelFromFile, Color colorHover, bool isCollectible, bool canBeClosedUp)
    {
        Name = name.ToUpper();
        Color = color;
        ModelFromFile = modelFromFile;
        ColorHover = colorHover;
        isMovable = false;
        this.isCollectible = isCollectible;
        baseBoundingBox = Raylib.GetModelBoundingBox(ModelFromFile);
        hasCloseUp = canBeClosedUp;
    }

    public void AttachObject(interactableObject childObject)
    {
        AttachedObjects.Add(childObject);
    }
    
    /// <summary>
    /// closestDistance is shared across all tested objects, so callers start it high and keep
    /// passing the same variable; only a strictly nearer hit replaces the result. Children are
    /// tested only when the parent is static or opened, so the contents of a closed drawer can't be
    /// clicked.
    /// </summary>
    public interactableObject? GetClosestHit(Ray ray, ref float closestDistance)
    {
        interactableObject? hitObject = null;
        
        if (!isMovable || isOpened)
        {
            foreach (var child in AttachedObjects)
            {
                if (!child.isActive) continue;
                // A child returns non-null only after lowering closestDistance, so a later child
                // overwrites hitObject only when it is nearer.
                var childHit = child.GetClosestHit(ray, ref closestDistance);
                if (childHit != null)
                    hitObject = childHit;
            }
        }
        
        // Zasažený připojený objekt má přednost
        if (hitObject != null) return hitObject;

        // Test zásahu samotného objektu
        if (!OnlyAnimatedOnce)
        {
            // Hitbox se posune na pozici objektu
            BoundingBox worldBoundingBox = baseBoundingBox;
            worldBoundingBox.Min += Position;
            worldBoundingBox.Max += Position;

            // Hitbox statických objektů se rozšíří pro snazší kliknutí
            if (isMovable == false)
            {
                if (isCollectible) worldBoundingBox.Max.Y += 2f;
                // These two names get their box stretched 0.5 units toward both Z ends.
                if (Name == "SAFEVZPOMINKA" || Name == "SAFEFILMROLL") { worldBoundingBox.Min.Z -= 0.5f; worldBoundingBox.Max.Z += 0.5f; }
                // Buttons get the box's near Z edge pulled out 0.1 and the whole box shifted 0.01
                // along negative X.
                if (Name.StartsWith("BUTTON")) { worldBoundingBox.Min.Z -= 0.1f; worldBoundingBox.Min.X -= 0.01f; worldBoundingBox.Max.X -= 0.01f; } // malé tlačítko, pro snazší interakci
            }
            var nearCollision = Raylib.GetRayCollisionBox(ray, worldBoundingBox);
            if (nearCollision.Hit)
            {
                
                float dist = nearCollision.Distance;
                
                // Statické objekty mají při zásahu přednost (vzdálenost se zkrátí o 3)
                if (!isMovable) dist -= 3f; 

                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    hitObject = this;
                }
            }
        }
        
        return hitObject;
    }

    public void SetupCloseUp(Vector3 camPos, Vector3 camTarget)
    {
        hasCloseUp = true;
        closeUpPosition = camPos;
        closeUpTarget = camTarget;
    }
    /// <summary>
    /// Skips the OnlyAnimatedOnce and isOpened logic of Interact, so once-animated objects can
    /// still slide out; isOpened stays unchanged.
    /// </summary>
    public void RevealAndMove()
    {
        // Instantně zpřístupní objekt
        isActive = true;
        
        // A okamžitě spustí pohyb směrem ven
        if (isMovable)
        {
            Move(moveAxis, moveDistance, moveSpeed);
        }
    }
    
    public void Interact(Item? currentlySelectedItem, bool hasBook) 
    {
        // Clicks during a slide are dropped, which keeps isOpened in step with the motion.
        if (isMoving || OnlyAnimatedOnce) return; // Ochrana: není možné klikat na animovaný objekt
        
        if (isMovable)
        {
            // isOpened flips when the slide starts, so children become ray-testable while the
            // opening is still in progress.
            if (isOpened == false)
            {
                isOpened = true;
                Move(moveAxis, moveDistance, moveSpeed);
            }
            else
            {
                isOpened = false;
                Move(moveAxis, -moveDistance, moveSpeed);
            }
        }
        else if (isCollectible)
        {
            if (Name == "ZAVAZI")
            {
                GameState.activeDialogText = "You received a new item. Click it in your inventory to use it.";
            }
            // Hidden because parents skip inactive children when drawing, updating and
            // hit-testing.
            isActive = false;
            inventory.AddItemToInventory(new Item(Name));
        }
        else
        {
            // All three conditions are required: the clock target, the weight selected, and the
            // book already held.
            if (Name == "HODINYPROVAZKY" && currentlySelectedItem?.Name == "ZAVAZI" && hasBook)
            {
                isActive = false;
                
                // Závaží se odebere z inventáře
                inventory.RemoveItemFromInventory(currentlySelectedItem);
                
                if (ObjectToReveal != null) ObjectToReveal.RevealAndMove();
                if (SecondObjectToReveal != null) SecondObjectToReveal.RevealAndMove();
                if (ThirdObjectToReveal != null) ThirdObjectToReveal.RevealAndMove();
            }
            
            else if (Name.StartsWith("BUTTON")) // Tlačítko číselníku trezoru
            {
                Safe.EnterNumber(this);
            }
            
            else if(Name == "KAMERA")
            {
                // Film
                if (currentlySelectedItem?.Name == "SAFEFILMROLL")
                {
                    hasFilm = true;
                    inventory.RemoveItemFromInventory(currentlySelectedItem);
                    Console.WriteLine("Film úspěšně vložen.");
                }
                // Kolečko
                else if (currentlySelectedItem?.Name == "KOLECKO")
                {
                    hasWheel = true;
                    inventory.RemoveItemFromInventory(currentlySelectedItem);
                    Console.WriteLine("Kolečko úspěšně nasazeno.");
                }

                if (hasFilm && hasWheel)
                {
                    TriggerEnding = true;
                }
            }   
            
        }
        
    }
    
   /// <summary>
   /// Active children are drawn first, then the object itself at its current Position with unit
   /// scale.
   /// </summary>
   public void Draw(interactableObject? currentHovered)
    {
        foreach (var child in AttachedObjects)
        {
            if (child.isActive) child.Draw(currentHovered);
        }
    
        // Matched by reference, so a different object with the same name is not treated as
        // hovered.
        bool isHovered = ReferenceEquals(this, currentHovered);
        
        // Pohybující se objekty a objekty OnlyAnimatedOnce se nezvýrazňují
        if (isHovered && !isMoving && !OnlyAnimatedOnce)
            Raylib.DrawModel(ModelFromFile, Position, 1.0f, ColorHover);
        else
            Raylib.DrawModel(ModelFromFile, Position, 1.0f, Color);
    }
    
    /// <summary>
    /// Calls during a slide are ignored. The target is measured from the current Position, so with
    /// X at 1 and distance 0.5 opening targets 1.5, and closing with -0.5 returns to 1.0.
    /// </summary>
    private void Move(char axis, float distance, float speed)
    {
        if (isMoving) return; 

        // Aktuální pozice jako základ pro výpočet kam se má objekt pohnout (může se vrátit zpět apod.)
        targetPosition = Position; 

        if (axis == 'X' || axis == 'x') targetPosition.X += distance;
        else if (axis == 'Y' || axis == 'y') targetPosition.Y += distance;
        else if (axis == 'Z' || axis == 'z') targetPosition.Z += distance;
            
        moveSpeed = speed;
        isMoving = true;
    }

    /// <summary>
    /// Active children are updated before the parent's own motion check, so their slides run even
    /// while the parent is still.
    /// </summary>
    public void Update()
    {
        foreach (var child in AttachedObjects)
        {
            if(child.isActive) child.Update();
        }
        if (!isMovable || !isMoving)
            return;

        // Zjišťuje, kolik se má objekt každým snímkem hnout k cíli
        Vector3 directionToTarget = targetPosition - Position; // Vektor k cíli
        float distanceToTarget = directionToTarget.Length(); // Vzdálenost k cíli
        // Units per second times frame time; at speed 2 and 0.016 s per frame that is 0.032 units.
        float moveAmount = moveSpeed * Raylib.GetFrameTime(); // pohyb je nezávislý na FPS
        
        Vector3 moveDelta = Vector3.Zero; 

        // Hnutí objektu
        if (moveAmount >= distanceToTarget) // cíl je v tomto snímku na dosah
        {
            moveDelta = targetPosition - Position; // Zbývající cesta v každém směru x,y,z
            Position = targetPosition;  // Objekt se usadí přesně v cíli (nepřelétne ho)
            isMoving = false; // Není už v pohybu
        }
        else // Jinak se posune o moveAmount směrem k cíli
        {
            directionToTarget = Vector3.Normalize(directionToTarget);
            moveDelta = directionToTarget * moveAmount;
            Position += moveDelta; // Objekt se posouvá směrem k cíli
        }

        // Připojené objekty se posunou stejně
        foreach (var child in AttachedObjects)
        {
            // Every attached child gets the same delta, whether or not it is active.
            child.Position += moveDelta;
        }
    }
}
