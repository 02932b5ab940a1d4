/*
 * Runs a first-person point-and-click game in a fixed 1920x1080 raylib window. It loads the house
 * model, book pages, inventory icons, font and music, builds the interactive objects, then loops
 * once per frame until the window closes. While the intro is showing, each frame draws only the
 * fading intro text and skips everything else. Afterwards each frame eases the camera toward the
 * current room's viewpoint plus a mouse-driven look offset, optionally blended toward an object's
 * close-up view, and raycasts from the cursor to pick the nearest active object. It then turns
 * clicks into interactions and hint dialogs, updates and draws objects through the toon renderer,
 * and draws the inventory, room arrows, book overlay, dialog, fade and ending overlays and the
 * cursor. Progress is shared through GameState fields and local flags, and three local helpers
 * load and register each model before building its object.
 */
using System.Numerics;
using System;
using System.IO;
using Raylib_cs;
using System.Collections.Generic;
using WhatRemains;
using WhatRemains.models;
using WhatRemains.rendering;

class Program
{
    static void Main(string[] args)
    {
        // Objects built by makeObject and makeAnimatedObject land here; every frame this list is
        // raycast for hover, updated and drawn, skipping entries whose isActive is false. Objects
        // built by makeInteractableRelatedObjects are not added here.
        List<interactableObject> allObjectsInRooms = new List<interactableObject>();

        // Position and target are replaced by the starting room's viewpoint just before the loop;
        // FovY 60 is also the upper bound of the wheel clamp and the value Tab restores.
        Camera3D camera = new Camera3D();
        camera.Position = new Vector3(0.0f, 0.0f, 0.0f);  
        camera.Target = new Vector3(0.0f, 0.0f, 0.0f);     
        camera.Up = new Vector3(0.0f, 1.0f, 0.0f);        
        camera.FovY = 60.0f;
        camera.Projection = CameraProjection.Perspective; 

        // isZoomed is the requested close-up state, zoomProgress moves toward it at 2 per second
        // within 0..1, and closeUpPos/closeUpTarget are copied from the right-clicked object.
        bool isZoomed = false;
        float zoomProgress = 0.0f;
        Vector3 closeUpPos = Vector3.Zero;
        Vector3 closeUpTarget = Vector3.Zero;

        // Pixels of cursor distance from screen centre per world unit of look offset: 100 px off
        // centre shifts the camera target by 1 unit before clamping.
        float maxLookSpeed = 100.0f; 

        // Grid indexed [Xcord, Ycord]; four of the six cells are filled and the rest stay null.
        // Each bool array gives the allowed moves in the order up, right, down, left, matching
        // PossibleMovements indices 0..3 in the arrow code. The arrow code reaches neighbours by
        // index arithmetic on currentRoom.Xcord and Ycord, and here each room's second and third
        // arguments equal its array indices, so every true flag points at a filled cell.
        room[,] allRooms = new room[3,2];
        allRooms[0,1] = new room(0, 0, 1, Color.Beige, new bool[] {false, true, false, false}, new Vector3(-15.5f, 4, 14.0f), new Vector3(-16, 2, 0f));
        allRooms[1,1] = new room(1, 1, 1, Color.Beige, new bool[] {true, true, false, true}, new Vector3(-1.0f, 3, 16.0f), new Vector3(-1f, 1, 0));
        allRooms[2,1] = new room(2, 2, 1, Color.Beige, new bool[] {false, false, false, true}, new Vector3(18.0f, 3, 12.0f), new Vector3(18f, 1, 0.0f));

        allRooms[1,0] = new room(3, 1, 0, Color.Beige, new bool[] {false, false, true, false}, new Vector3(-9.0f, 12, 7.0f), new Vector3(-9, 12, -5));

        // startingRoom doubles as the origin of a room transition: each arrow click sets it to the
        // room being left, and the slide lerps from it to currentRoom.
        room startingRoom = allRooms[1,1];
        room currentRoom = allRooms[1, 1];

        // moveSpeed and pitchSpeed cap the horizontal and vertical look offset in world units, and
        // totalMoveX/Y hold the smoothed offset currently applied. slideProgress grows by
        // slideDuration per second, so a slide takes 1 / 0.5 = 2 seconds.
        bool showCameraData = false;
        float moveSpeed = 4f;
        float pitchSpeed = 3f;
        float totalMoveX = 0.0f;
        float totalMoveY = 0.0f;
        float slideProgress = 0.0f;
        float slideDuration = 0.5f;
        bool isMoving = false;
        bool isReturning = false;
        bool isSliding = false;
        // While true, the loop runs only the intro branch and skips camera, picking and UI.
        bool isShowingIntro = true;
        
        // initialIntroDelay counts seconds since the intro started. After a click,
        // introFadeOpacity drops by 1 per second. overlayFadeOut then fades a black overlay off
        // the scene at 0.5 per second, and firstHintTimer counts up to the first hint.
        float initialIntroDelay = 0.0f;
        bool isFadeInteractionActive = false;
        float introFadeOpacity = 1.0f;
        bool fadeOutTriggered = false;
        float overlayFadeOut = 1.0f;
        float firstHintTimer = 0.0f;
        bool firstHintShown = false;

        // window setup
        Raylib.SetConfigFlags(ConfigFlags.FullscreenMode);
        Raylib.SetConfigFlags(ConfigFlags.VSyncHint);

        // Slot 0's left edge is at 1790, and each further slot sits 130 px to its left with a
        // width of 100, leaving 30 px gaps. currentItem starts as a "BLANK" item, which gets no
        // glow and is what Interact receives until a slot is clicked.
        int firstInventoryX = 1920 - 130;
        int inventoryY = 30;
        Item currentItem = new Item("BLANK");

        // Layout below uses these dimensions directly (centre 960/540, overlay rectangles, arrow
        // positions), so the window size and those constants must change together.
        Raylib.InitWindow(1920, 1080, "Evolution of Rememberence");
        Raylib.SetTargetFPS(60);
        // Textures, fonts and models need the window's graphics context, so all loading stays
        // after InitWindow; UI.Unload is its counterpart at exit.
        UI.Initialize();
        // The look offset is measured from (960, 540), so starting the cursor there gives zero
        // offset on the first scene frame.
        Raylib.SetMousePosition(960, 540);
        Raylib.SetWindowPosition(0, 0);

        // The whole house is one model drawn at the origin inside the toon render callback, and
        // like every scene model it is passed to toon.Register first.
        Model roomModel = Raylib.LoadModel(@"3Dmodels/WholeMap/whole_house.obj");
        var toon = new ToonRenderer(1920, 1080);
        toon.Register(roomModel);

        // Once-only story flags: each hint sets its flag when shown so it fires a single time.
        // safeKeyObtained becomes true when the 3D book is clicked; it unlocks the book slot and
        // gates the clock and drawer hints.
        bool initialHintMessage = true;
        bool bookSeen = false;
        bool secondHintMessage = false;
        bool thirdHintMessage = false;
        bool weightHintMessage = false;
        bool safeHintMessage = false;
        bool readAnyBookPages = false;
        bool readSecondPage = false;
        bool safeKeyObtained = false;

        // currentPageCount indexes bookPages and persists after the book is closed. maxPageCount
        // is the highest index Next may reach: it starts at 1 and becomes 2 when hodinyvzpominka
        // is clicked, so the third page stays locked until then.
        bool showingBook = false;
        int maxPageCount = 1;
        int currentPageCount = 0; // starts at 0;
        List<Texture2D> bookPages = new List<Texture2D>();
        string[] pagePaths = new string[] {
            @"2D/stranaUvodni.png", @"2D/strana0.png", @"2D/strana1.png"
        };

        // Each page is resized to 600x850 in CPU memory and uploaded as a texture, then the CPU
        // image is freed; the overlay centres that texture on screen.
        foreach (string path in pagePaths) // preload all the book pages as Raylib textures
        {
            Image pageImg = Raylib.LoadImage(path);
            Raylib.ImageResize(ref pageImg, 600, 850);
            bookPages.Add(Raylib.LoadTextureFromImage(pageImg));

            Raylib.UnloadImage(pageImg);
        }
        
        // Each icon uses the same load, resize to 100x100, upload and free steps; inventoryImg is
        // reused as a scratch variable for all of them.
        Image inventoryImg = Raylib.LoadImage(@"2D/inventoryLight.png"); // loading inventory image
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D invLight = Raylib.LoadTextureFromImage(inventoryImg); //a light square
        Raylib.UnloadImage(inventoryImg);

        // The audio device must exist before the stream loads, and UpdateMusicStream must then run
        // every frame to keep the stream fed.
        Raylib.InitAudioDevice();
        Music bgMusic = Raylib.LoadMusicStream("LOOP.ogg");
        Raylib.SetMusicVolume(bgMusic, 0.5f);
        Raylib.PlayMusicStream(bgMusic);

        inventoryImg = Raylib.LoadImage(@"2D/inventoryDark.png"); 
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D invDark = Raylib.LoadTextureFromImage(inventoryImg); //a dark square over the light one to create contrast
        Raylib.UnloadImage(inventoryImg);
        inventoryImg = Raylib.LoadImage(@"2D/inventorySelected.png");
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D invGlow = Raylib.LoadTextureFromImage(inventoryImg); // a glowy square around the selected item
        Raylib.UnloadImage(inventoryImg);
        inventoryImg = Raylib.LoadImage(@"2D/filmINV.png");
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D filmIcon = Raylib.LoadTextureFromImage(inventoryImg);
        Raylib.UnloadImage(inventoryImg);
        inventoryImg = Raylib.LoadImage(@"2D/zavaziINV.png");
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D weightIcon = Raylib.LoadTextureFromImage(inventoryImg);
        Raylib.UnloadImage(inventoryImg);
        inventoryImg = Raylib.LoadImage(@"2D/kotoucINV.png");
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D safeFilmRollIcon = Raylib.LoadTextureFromImage(inventoryImg);
        Raylib.UnloadImage(inventoryImg);
        inventoryImg = Raylib.LoadImage(@"2D/knihaINV.png");
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D bookIcon = Raylib.LoadTextureFromImage(inventoryImg);
        Raylib.UnloadImage(inventoryImg);
        inventoryImg = Raylib.LoadImage(@"2D/koloINV.png");
        Raylib.ImageResize(ref inventoryImg, 100, 100);
        Texture2D wheelIcon = Raylib.LoadTextureFromImage(inventoryImg);
        Raylib.UnloadImage(inventoryImg);

        // Drawn at (560, 240) over a near-black overlay once interactableObject.TriggerEnding is
        // set.
        Texture2D finalnifotka = Raylib.LoadTexture("finalnifotka.png");

        // The base clock object holds three further objects through ObjectToReveal,
        // SecondObjectToReveal and ThirdObjectToReveal. Two of them start with isActive false, so
        // they are not hit-tested, updated or drawn until something activates them.
        interactableObject hodiny = makeObject("hodinyprovazky", @"3Dmodels/MovableObjects/Hodiny/hodinyprovazky.obj", Color.White, Color.Red, false, false);
        // makeAnimatedObject takes axis, distance, speed and onlyAnimatedOnce in that order; here
        // that is the Y axis, -0.5, 1 and true.
        hodiny.ObjectToReveal = makeAnimatedObject("hodinyProvazkyZavazi", @"3Dmodels/MovableObjects/Hodiny/hodinyprovazkyzavazi.obj", Color.White, Color.White, 'Y', -0.5f, 1f, true);
        hodiny.ObjectToReveal.isActive = false;
        
        interactableObject hodinyDvirka = makeAnimatedObject("hodinyDvirka", @"3Dmodels/MovableObjects/Hodiny/hodinydvirka.obj", Color.White, Color.Red, 'Y', 1, 2, true);
        hodiny.SecondObjectToReveal = hodinyDvirka;
        
        interactableObject hodinyVzpominka = makeObject("hodinyvzpominka", @"3Dmodels/MovableObjects/Hodiny/hodinyvzpominka.obj", Color.Yellow, Color.Yellow, true, false);
        hodinyVzpominka.isActive = false;
        hodiny.ThirdObjectToReveal = hodinyVzpominka;
        
        // The safe gets its own close-up position and target, which a right-click on it copies
        // into closeUpPos/closeUpTarget. Its ten buttons are added to safe.AttachedObjects rather
        // than to allObjectsInRooms.
        interactableObject safe = makeObject("safe", @"3Dmodels/MovableObjects/safe/safe.obj", Color.White, Color.Gray, false, true);
        safe.SetupCloseUp(new Vector3(6.5f, 0, -7), new Vector3(4, -1, -16));

        // The safe door is in allObjectsInRooms but has isMovable cleared. It, the medal, the film
        // roll and the three crosses are handed to Safe.Init below.
        interactableObject safeDvirka = makeAnimatedObject("safedvirka", @"3Dmodels/MovableObjects/safe/safedvirka.obj", Color.White, Color.White, 'Y', 0.5f, 0.5f, false);
        safeDvirka.isMovable = false;

        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button0", @"3Dmodels/MovableObjects/safe/button0.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button1", @"3Dmodels/MovableObjects/safe/button1.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button2", @"3Dmodels/MovableObjects/safe/button2.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button3", @"3Dmodels/MovableObjects/safe/button3.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button4", @"3Dmodels/MovableObjects/safe/button4.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button5", @"3Dmodels/MovableObjects/safe/button5.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button6", @"3Dmodels/MovableObjects/safe/button6.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button7", @"3Dmodels/MovableObjects/safe/button7.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button8", @"3Dmodels/MovableObjects/safe/button8.obj", Color.Orange, Color.Red, false, false));
        safe.AttachedObjects.Add(makeInteractableRelatedObjects("button9", @"3Dmodels/MovableObjects/safe/button9.obj", Color.Orange, Color.Red, false, false));
        
        // Kept in variables because each cross is both attached to the safe and passed to
        // Safe.Init.
        interactableObject cross1 = makeInteractableRelatedObjects("cross1", @"3Dmodels/MovableObjects/safe/cross1.obj", Color.White, Color.White, false, false);
        interactableObject cross2 = makeInteractableRelatedObjects("cross2", @"3Dmodels/MovableObjects/safe/cross2.obj", Color.White, Color.White, false, false);
        interactableObject cross3 = makeInteractableRelatedObjects("cross3", @"3Dmodels/MovableObjects/safe/cross3.obj", Color.White, Color.White, false, false);

        safe.AttachedObjects.Add(cross1);
        safe.AttachedObjects.Add(cross2);
        safe.AttachedObjects.Add(cross3);

        // Both start inactive, so neither can be hovered or drawn until activated elsewhere.
        interactableObject safeMedal = makeObject("safevzpominka", @"3Dmodels/MovableObjects/safe/safevzpominka.obj", Color.Yellow, Color.Yellow, true, false);
        safeMedal.isActive = false;
        interactableObject safeFilmRoll = makeObject("safefilmroll", @"3Dmodels/MovableObjects/safe/safefilmroll.obj", Color.White, Color.Red, true, false);
        safeFilmRoll.isActive = false;

        interactableObject cisla = makeObject("cisla", @"3Dmodels/MovableObjects/cisla/cisla.obj", Color.White, Color.White, false, false);
        interactableObject kamera = makeObject("kamera", @"3Dmodels/MovableObjects/projektor/camera.obj", Color.White, Color.LightGray, false, false);
        interactableObject krabice = makeObject("krabice", @"3Dmodels/MovableObjects/projektor/cardboard.obj", Color.White, Color.LightGray, false, true);
        // Right-clicking krabice blends the camera to this position and target.
        krabice.SetupCloseUp(new Vector3(-6.0f, 13.0f, -15.0f), new Vector3(-5.0f, 6.0f, -17.0f));

        interactableObject kolecko = makeObject("kolecko", @"3Dmodels/MovableObjects/projektor/wheel.obj", Color.White, Color.LightGray, true, false); 
        Safe.Init(safeDvirka, safeMedal, safeFilmRoll, cross1, cross2, cross3);

        // Both drawers animate along Z; the collectable weight hangs off
        // suplikZavazi.AttachedObjects instead of the master list.
        interactableObject suplikHorni = makeAnimatedObject("suplikHorni", @"3Dmodels/MovableObjects/suplikHorni.obj", Color.White, Color.Gray, 'Z', 1.5f, 2, false);
        interactableObject suplikZavazi = makeAnimatedObject("suplikZavazi", @"3Dmodels/MovableObjects/suplikzavazi/suplikZavazi.obj", Color.White, Color.Gray, 'Z', 1.5f, 2, false);
        suplikZavazi.AttachedObjects.Add(makeInteractableRelatedObjects("zavazi", @"3Dmodels/MovableObjects/suplikzavazi/Zavazi.obj", Color.Beige, Color.White, true, false));
        // The click handler in the loop handles kniha itself instead of calling Interact, and
        // hover skips it until the first hint has fired.
        interactableObject kniha = makeObject("kniha", @"3Dmodels/MovableObjects/kniha.obj", Color.Beige, Color.Yellow, false, false);

        // ╚══════════════════════════════════════════════════╝
        // THIS IS WHERE I CAN CREATE NEW OBJECTS. PLEASE FOLLOW
        // THE deafult CONSTRUCTOR"S PARAMETERS FOR NEW OBJECTS.
        // ╔══════════════════════════════════════════════════╗

        camera.Position = startingRoom.Location;
        // From here on, the loop recomputes position and target every frame.
        camera.Target = startingRoom.Target;

        // LoadFontEx only builds glyphs for the codepoints it is given, so any character used in
        // on-screen text must appear in this string. It holds printable ASCII plus accented
        // letters and typographic quotes and dashes.
        string inputString = " !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~áčďéěíňóřšťúůýžÁČĎÉĚÍŇÓŘŠŤÚŮÝŽ…–—„“”‚‘";
        int[] uniqueCodepoints = new int[inputString.Length];

        // Copying each char as an int works because every listed character lies in the Basic
        // Multilingual Plane, where one UTF-16 char is one codepoint.
        for (int i = 0; i < inputString.Length; i++)
        {
            uniqueCodepoints[i] = inputString[i];
        }

        // The font path is anchored to the executable's directory, so it resolves regardless of
        // the working directory; the other assets use relative paths.
        string baseDir = AppDomain.CurrentDomain.BaseDirectory;
        string fontPath = Path.Combine(baseDir, "Fredoka-Regular.ttf");

        // The glyphs are rasterized at 32 px and drawn at sizes from 25 to 38, so bilinear
        // filtering smooths the scaling.
        Font myWesternFont = Raylib.LoadFontEx(fontPath, 32, uniqueCodepoints, uniqueCodepoints.Length);

        Raylib.SetTextureFilter(myWesternFont.Texture, TextureFilter.Bilinear);

        // Hiding the system cursor pairs with the black circle drawn at the mouse position as the
        // last step of each frame.
        Raylib.HideCursor();

        // Loop until the window is asked to close (Escape by default or the close button).
        while (!Raylib.WindowShouldClose())
        {
            // Skipping this call for a frame lets the music buffer run dry.
            Raylib.UpdateMusicStream(bgMusic);

            // Input is sampled once per frame, and the presses are true only on the frame the
            // button goes down. dialogIsActive reflects dialog text at frame start, so a dialog
            // opened later in the frame blocks input from the next frame on.
            Vector2 mousePos = Raylib.GetMousePosition();
            bool mousePress = Raylib.IsMouseButtonPressed(MouseButton.Left);
            bool rightmousePress = Raylib.IsMouseButtonPressed(MouseButton.Right);
            bool dialogIsActive = !string.IsNullOrEmpty(GameState.activeDialogText);

            float wheelMove = Raylib.GetMouseWheelMove();
            // Each wheel notch changes FovY by 1 degree, kept within 30..60.
            camera.FovY -= (wheelMove * 1.0f); 
            if (camera.FovY < 30.0f) camera.FovY = 30.0f;
            if (camera.FovY > 60.0f) camera.FovY = 60.0f;

            // Tab only acts while zoomed: it drops the close-up request and resets FovY, and
            // zoomProgress then eases back over 0.5 s.
            if (Raylib.IsKeyPressed(KeyboardKey.Tab))
            {
                if (isZoomed)
                {
                    isZoomed = false;
                    camera.FovY = 60.0f;
                }
            }

            // INTRO
            if (isShowingIntro)
            {
                // Seconds since the intro began, which drive the staggered text fade-in.
                initialIntroDelay += Raylib.GetFrameTime();

                // The first click or Space starts the fade, and later presses are ignored.
                if ((mousePress || Raylib.IsKeyPressed(KeyboardKey.Space)) && !isFadeInteractionActive)
                {
                    isFadeInteractionActive = true;
                }

                // The fade takes 1 s. When it ends, the scene's black overlay fade starts and the
                // cursor moves to (960, 840), which gives rawY = -(300 / 100) = -3, exactly the
                // pitchSpeed cap, so the view opens tilted fully down. The rest of the frame is
                // skipped.
                if (isFadeInteractionActive)
                {
                    introFadeOpacity -= Raylib.GetFrameTime();
                    if (introFadeOpacity <= 0.0f)
                    {
                        isShowingIntro = false; 
                        fadeOutTriggered = true; 
                        Raylib.SetMousePosition(960, 840);
                        continue; 
                    }
                }

                // Each paragraph ramps from 0 to 1 over 2 s, starting at 1, 4.5 and 8 s; for
                // example, at 5.5 s alpha2 = (5.5 - 4.5) / 2 = 0.5. Multiplying by
                // introFadeOpacity then fades all three together after the click.
                float textAlpha1 = Math.Clamp((initialIntroDelay - 1.0f) / 2.0f, 0.0f, 1.0f);
                float textAlpha2 = Math.Clamp((initialIntroDelay - 4.5f) / 2.0f, 0.0f, 1.0f);
                float textAlpha3 = Math.Clamp((initialIntroDelay - 8.0f) / 2.0f, 0.0f, 1.0f);

                textAlpha1 *= introFadeOpacity;
                textAlpha2 *= introFadeOpacity;
                textAlpha3 *= introFadeOpacity;

                Raylib.BeginDrawing();
                Raylib.ClearBackground(Color.Black);

                int introFontSize = 38; 
                float introSpacing = 1.0f;
                float lineHeight = 50f;
                Vector2 size;

                // Alpha 0..1 is scaled to the 0..255 byte range of Color.
                Color color1 = new Color(255, 255, 255, (int)(textAlpha1 * 255));
                Color color2 = new Color(255, 255, 255, (int)(textAlpha2 * 255));
                Color color3 = new Color(255, 255, 255, (int)(textAlpha3 * 255)); 

                string text1 = "“I barely remember my grandfather.";
                // Each line is centred horizontally by measuring its width and offsetting by half
                // of (1920 - width).
                size = Raylib.MeasureTextEx(myWesternFont, text1, introFontSize, introSpacing);
                Raylib.DrawTextEx(myWesternFont, text1, new Vector2((1920 - size.X) / 2.0f, 250), introFontSize, introSpacing, color1);
                
                string text2 = "I was only five when he died.";
                size = Raylib.MeasureTextEx(myWesternFont, text2, introFontSize, introSpacing);
                Raylib.DrawTextEx(myWesternFont, text2, new Vector2((1920 - size.X) / 2.0f, 250 + lineHeight), introFontSize, introSpacing, color1);
                
                string text3 = "His house has stood here all this time.";
                size = Raylib.MeasureTextEx(myWesternFont, text3, introFontSize, introSpacing);
                Raylib.DrawTextEx(myWesternFont, text3, new Vector2((1920 - size.X) / 2.0f, 450), introFontSize, introSpacing, color2);

                string text4 = "Now we have to sell it.";
                size = Raylib.MeasureTextEx(myWesternFont, text4, introFontSize, introSpacing);
                Raylib.DrawTextEx(myWesternFont, text4, new Vector2((1920 - size.X) / 2.0f, 450 + lineHeight), introFontSize, introSpacing, color2);
                
                string text5 = "Before it's gone forever,";
                size = Raylib.MeasureTextEx(myWesternFont, text5, introFontSize, introSpacing);
                Raylib.DrawTextEx(myWesternFont, text5, new Vector2((1920 - size.X) / 2.0f, 650), introFontSize, introSpacing, color3);
                
                string text6 = "I want to see if there's still something inside";
                size = Raylib.MeasureTextEx(myWesternFont, text6, introFontSize, introSpacing);
                Raylib.DrawTextEx(myWesternFont, text6, new Vector2((1920 - size.X) / 2.0f, 650 + lineHeight), introFontSize, introSpacing, color3);
                
                string text7 = "that reminds me of him.”";
                size = Raylib.MeasureTextEx(myWesternFont, text7, introFontSize, introSpacing);
                Raylib.DrawTextEx(myWesternFont, text7, new Vector2((1920 - size.X) / 2.0f, 650 + lineHeight * 2), introFontSize, introSpacing, color3);

                // Once all text is in (10 s) and no fade has started, a prompt pulses: the sine is
                // mapped to 0..1 at 3 rad/s and floored at 0.2, so it never fully disappears.
                if (initialIntroDelay >= 10.0f && !isFadeInteractionActive)
                {
                    float blink = (float)(Math.Sin(initialIntroDelay * 3.0) + 1.0) / 2.0f;
                    blink = Math.Clamp(blink, 0.2f, 1.0f); 
                    
                    Color colorPrompt = new Color(150, 150, 150, (int)(blink * 255));
                    
                    string promptText = "Click to continue...";
                    Vector2 promptSize = Raylib.MeasureTextEx(myWesternFont, promptText, 30, introSpacing);
                    Raylib.DrawTextEx(myWesternFont, promptText, new Vector2((1920 - promptSize.X) / 2.0f, 980), 25, introSpacing, colorPrompt);
                }

                Raylib.EndDrawing();
                // While the intro shows, nothing below runs.
                continue; 
            }

            // CAMERA MOVEMENT
            float rawX = (mousePos.X - 960) / maxLookSpeed;
            // The cursor's distance from centre becomes a look offset at 100 px per unit, with Y
            // negated because screen Y grows downward. For example, the cursor at x = 1360 gives
            // (1360 - 960) / 100 = 4, exactly the moveSpeed cap.
            float rawY = -((mousePos.Y - 540) / maxLookSpeed);
            
            rawX = Math.Clamp(rawX, -moveSpeed, moveSpeed);
            rawY = Math.Clamp(rawY, -pitchSpeed, pitchSpeed);

            // During a room transition, while the book is open or while a dialog is showing, the
            // wanted offset is zero, so the view drifts back to centre.
            float targetVelocityX = (isMoving || showingBook || dialogIsActive) ? 0.0f : rawX;
            float targetVelocityY = (isMoving || showingBook || dialogIsActive) ? 0.0f : rawY;

            // Exponential easing: each frame closes 8 × frame time of the remaining gap, about 13%
            // per frame at 60 FPS.
            float dt = 8.0f * Raylib.GetFrameTime();
            totalMoveX += (targetVelocityX - totalMoveX) * dt;
            totalMoveY += (targetVelocityY - totalMoveY) * dt;    
            
            // Default viewpoint; the transition block below may replace it.
            Vector3 targetPosition = currentRoom.Location;
            Vector3 targetLookTarget = currentRoom.Target;

            // A room change has two phases. Returning keeps the old room's view until both look
            // offsets decay below 0.02, then snaps them to zero and starts sliding, so the slide
            // always begins from a centred view.
            if (isMoving)
            {
                if (isReturning)
                {
                    if (Math.Abs(totalMoveX) < 0.02f && Math.Abs(totalMoveY) < 0.02f)
                    {
                        totalMoveX = 0; totalMoveY = 0;
                        isReturning = false;
                        isSliding = true;
                    }
                }

                // currentRoom already points at the destination here, so the old view must come
                // from startingRoom.
                if (isReturning)
                {
                    targetPosition = startingRoom.Location;
                    targetLookTarget = startingRoom.Target;
                }
                else if (isSliding)
                {
                    // At 0.5 per second the slide reaches 1 after 2 s, then clamps and ends the
                    // transition.
                    slideProgress += slideDuration * Raylib.GetFrameTime();
                    if (slideProgress >= 1.0f)
                    {
                        slideProgress = 1.0f;
                        isSliding = false;
                        isMoving = false;
                    }

                    // Smoothstep 3t² - 2t³ eases in and out; for example, t = 0.25 gives 0.15625
                    // and t = 0.5 gives 0.5.
                    float smoothedProgress = slideProgress * slideProgress * (3.0f - 2.0f * slideProgress);
                    targetPosition = Vector3.Lerp(startingRoom.Location, currentRoom.Location, smoothedProgress);
                    targetLookTarget = Vector3.Lerp(startingRoom.Target, currentRoom.Target, smoothedProgress);
                }
                
                // The cursor is pinned to centre during transitions so the offset is zero when
                // control returns.
                Raylib.SetMousePosition(960, 540);
            }

            Vector3 finalPosition = targetPosition;
            // The look offset shifts only the target's X and Y, so the camera turns without
            // moving.
            Vector3 finalTarget = new Vector3(targetLookTarget.X + totalMoveX, targetLookTarget.Y + totalMoveY, targetLookTarget.Z);

            if (isZoomed)
            {
                // Zoom-in and zoom-out each take 0.5 s at 2 units per second.
                zoomProgress += Raylib.GetFrameTime() * 2.0f;
                if (zoomProgress > 1.0f) zoomProgress = 1.0f;
            }
            else 
            {
                zoomProgress -= Raylib.GetFrameTime() * 2.0f;
                if (zoomProgress < 0.0f) zoomProgress = 0.0f;
            }

            // With the same smoothstep, the camera blends from the room view to the close-up; at 0
            // the room view is used unchanged.
            if (zoomProgress > 0.0f)
            {
                float smoothProgress = zoomProgress * zoomProgress * (3.0f - 2.0f * zoomProgress);
                camera.Position = Vector3.Lerp(finalPosition, closeUpPos, smoothProgress);
                camera.Target = Vector3.Lerp(finalTarget, closeUpTarget, smoothProgress);
            }
            else
            {
                camera.Position = finalPosition;
                camera.Target = finalTarget;
            }

            // Hint timer
            if (!isShowingIntro && !fadeOutTriggered && !firstHintShown && !dialogIsActive)
            {
                firstHintTimer += Raylib.GetFrameTime();
                if (firstHintTimer >= 1.5)
                {
                    GameState.activeDialogText = "Is that a book lying on the floor over there?";
                    firstHintShown = true;
                }
            }

            // The idle timer runs only when nothing modal is showing and
            // GameState.currentHintShown is false. hintLevel steps to 1 at 30 s and to 2 at 60 s,
            // and story events below reset both to zero.
            if (!dialogIsActive && !showingBook && !GameState.currentHintShown)
            {
                GameState.hintTimer += Raylib.GetFrameTime();

                if (GameState.hintLevel == 0 && GameState.hintTimer >= 30.0f)
                {
                    GameState.hintLevel = 1;
                }
                else if (GameState.hintLevel == 1 && GameState.hintTimer >= 60.0f)
                {
                    GameState.hintLevel = 2; 
                }
            }

            // The 2D UI drawn after the toon composite sits on top of the 3D scene.
            Raylib.BeginDrawing();
            Raylib.ClearBackground(Color.White);
            
            // RAYCASTING
            var ray = Raylib.GetMouseRay(Raylib.GetMousePosition(), camera);
            interactableObject? hoveredObject = null;
            
            if (!showingBook && !dialogIsActive)
            {
                // closestDistance is shared by ref across every GetClosestHit call, so the nearest
                // hit over all objects can be kept; any non-null result replaces hoveredObject.
                float closestDistance = float.MaxValue;
                foreach (interactableObject obj in allObjectsInRooms)
                {
                    if (!obj.isActive) continue;

                    // The book stays unpickable until the first hint has pointed it out.
                    if (obj.Name.ToLower() == "kniha" && !firstHintShown) 
                    {
                        continue;
                    }

                    interactableObject? topHit = obj.GetClosestHit(ray, ref closestDistance);
                    if (topHit != null) hoveredObject = topHit;
                }

                // Each hover hint fires once. The clock and drawer hints wait for safeKeyObtained,
                // and the safe hint needs currentPageCount >= 2, meaning the book was last left on
                // its third page.
                if (hoveredObject != null && hoveredObject.Name.ToLower() == "kniha" && !bookSeen)
                {
                    bookSeen = true;
                    GameState.activeDialogText = "TIP: Highlighted objects can be interacted with. Try clicking on the book.";
                }

                if (hoveredObject != null && hoveredObject.Name.ToLower() == "hodinyprovazky" && !secondHintMessage && safeKeyObtained)
                {
                    secondHintMessage = true;
                    GameState.activeDialogText = "These old grandfather clock... It looks like the weights are missing.";
                }

                if (hoveredObject != null && (hoveredObject.Name.ToLower().Contains("suplik")) && !thirdHintMessage && safeKeyObtained)
                {
                    thirdHintMessage = true;
                    GameState.activeDialogText = "A drawer. Maybe there's something inside.";
                }

                if (hoveredObject != null && hoveredObject.Name.ToLower() == "safe" && !safeHintMessage && currentPageCount >= 2)
                {
                    safeHintMessage = true;
                    GameState.activeDialogText = "Use the right mouse button to zoom in on the safe and Tab to zoom out.";

                    // Reaching the safe hint restarts idle-hint escalation from level 0.
                    GameState.hintTimer = 0;
                    GameState.hintLevel = 0;
                }

                // Only kniha and hodinyvzpominka are handled here; every other object receives the
                // selected item and safeKeyObtained through Interact.
                if (mousePress && hoveredObject != null)
                {
                    if (hoveredObject.Name.ToLower() == "kniha")
                    {
                        // Taking the book hides its 3D model and unlocks the book slot, which also
                        // triggers the inventory tip below.
                        safeKeyObtained = true;
                        hoveredObject.isActive = false; 
                    }
                    else if (hoveredObject.Name.ToLower() == "hodinyvzpominka")
                    {
                        hoveredObject.isActive = false;
                        // Raising maxPageCount to 2 unlocks the third book page.
                        maxPageCount = 2;
                        GameState.activeDialogText = "It's a photo of grandfather as a young boy, proudly wearing a medal.\nIt looks like a torn page from his diary. I'll put it back where it belongs.\nI should open the book and read it.";
                    }
                    else
                    {
                        hoveredObject.Interact(currentItem, safeKeyObtained);
                    }
                }
                
                // Right-click starts a close-up only for objects that have one and only when not
                // already zoomed, so the close-up target cannot change mid-zoom.
                if (rightmousePress && hoveredObject != null && hoveredObject.hasCloseUp && !isZoomed)
                {
                    isZoomed = true;
                    closeUpPos = hoveredObject.closeUpPosition;
                    closeUpTarget = hoveredObject.closeUpTarget;
                }
            }

            // Objects update after this frame's clicks and before drawing, so an interaction shows
            // up in the same frame.
            foreach (interactableObject obj in allObjectsInRooms)
            {
                if (obj.isActive)
                {
                    obj.Update();
                }
            }
            
            // The callback draws the house and each active object, passing hoveredObject to each
            // Draw. DrawComposite then puts the result on screen beneath the 2D UI.
            toon.RenderScene(camera, Color.LightGray, () => {
                Raylib.DrawModel(roomModel, Vector3.Zero, 1.0f, Color.White); 
                foreach (interactableObject obj in allObjectsInRooms) 
                {
                    if (obj.isActive)
                    {
                        obj.Draw(hoveredObject);
                    }
                }
            });
            
            toon.DrawComposite();
            
            // selectedInventoryImg is declared outside the slot loop, so an item whose name
            // matches none of the listed names keeps the icon chosen for the previous slot, or
            // invLight for slot 0.
            Texture2D selectedInventoryImg = invLight;
            for (int i = 0; i < 3; i++)
            {
                // Slots go right to left: i = 0, 1, 2 give x = 1790, 1660, 1530.
                int currentInventoryX = firstInventoryX - (i * 130);
                Rectangle invRec = new Rectangle(
                    currentInventoryX,
                    inventoryY, 
                    100, 100);
                Raylib.DrawTexture(invLight,
                    currentInventoryX,
                    inventoryY,
                    Color.White);

                // Hovering darkens the slot. Clicking selects the item at that index, or clears
                // currentItem when the slot is empty; clicks are ignored while a dialog is open.
                if (Raylib.CheckCollisionPointRec(mousePos, invRec)) // highlighting selected inventory item
                {
                    Raylib.DrawTexture(invDark,
                        currentInventoryX,
                        inventoryY,
                        Color.White);
                    if (mousePress && !dialogIsActive)
                    {
                        if (i < inventory.CountOfItemsInInventory())
                        {
                            currentItem = inventory.Inventory[i];

                            // The weight hint fires the first time the ZAVAZI item is selected.
                            if (currentItem?.Name?.ToUpper() == "ZAVAZI" && !weightHintMessage)
                            {
                                weightHintMessage = true;
                                GameState.activeDialogText = "This weight is quite heavy. It must belong to the old grandfather clock in the corner.";
                            }
                        }
                        else
                        {
                            currentItem = null;
                        }
                    }
                }
                
                if (i < inventory.CountOfItemsInInventory())
                {

                    Item invItem = inventory.Inventory[i];
                    if (invItem.Name == "ZAVAZI") selectedInventoryImg = weightIcon;
                    else if (invItem.Name == "SAFEFILMROLL") selectedInventoryImg = filmIcon;
                    else if (invItem.Name == "KOTOUC") selectedInventoryImg = safeFilmRollIcon;
                    else if (invItem.Name == "KNIHA") selectedInventoryImg = bookIcon;
                    else if (invItem.Name == "KOLECKO") selectedInventoryImg = wheelIcon;

                    // Only the selected item gets the glow, and never the BLANK item.
                    if (currentItem == invItem && currentItem?.Name != "BLANK")
                        Raylib.DrawTexture(invGlow, currentInventoryX, inventoryY, Color.White);
                    
                    if (invItem.Name != "HODINYVZPOMINKA" && invItem.Name != "SAFEVZPOMINKA")
                        Raylib.DrawTexture(selectedInventoryImg, currentInventoryX, inventoryY - 5, Color.White); // I moved the  y cords up by 5 pixels so it fits the square better
                    Raylib.DrawTexture(selectedInventoryImg, currentInventoryX, inventoryY, Color.White);
                }
            }

            // The book has a fixed slot below slot 0 at y = 150, separate from the inventory list.
            // The first frame after the book is taken shows the tip, moves storyPhase to 1 and
            // resets idle hints.
            if (safeKeyObtained)
            {
                if (GameState.storyPhase == 0)
                {
                    GameState.activeDialogText = "TIP: You received a new item. Click it in your inventory to open it.";
                    GameState.storyPhase = 1;
                    GameState.hintTimer = 0;
                    GameState.hintLevel = 0;
                }
                int invBookX = firstInventoryX;
                int invBookY = inventoryY + 120;
                Rectangle bookRec = new Rectangle(invBookX, invBookY, 100, 100);

                if (Raylib.CheckCollisionPointRec(mousePos, bookRec))
                {
                    Raylib.DrawTexture(invDark, invBookX, invBookY, Color.White);
                    if (mousePress && !dialogIsActive)
                    {
                        // Opening the book zeroes the look offset and blocks scene picking until
                        // Close is clicked.
                        showingBook = true; 
                    }
                }
                Raylib.DrawTexture(bookIcon, invBookX, invBookY, Color.White);
                    
            }

            // Arrows are shown and clickable only when no transition, close-up, book or dialog is
            // active.
            if (!isMoving && !isZoomed && !showingBook && !dialogIsActive)
            {
                // Each arrow is a 40x30 triangle, and its hit triangle pushes every vertex 40 px
                // outward so the arrow is easier to click.
                if (currentRoom.PossibleMovements[0] == true)
                {
                    Vector2 vertex1Up = new Vector2(1920 / 2, 20);
                    Vector2 vertex2Up = new Vector2(1920 / 2 - 20, 50);
                    Vector2 vertex3Up = new Vector2(1920 / 2 + 20, 50);

                    Raylib.DrawTriangle(vertex1Up, vertex2Up, vertex3Up, Color.Black);
                    
                    // Updated safe clickable range: +40 pixels on all sides so triangle isn't so sharp
                    bool isHoveringTriangleUp = Raylib.CheckCollisionPointTriangle(
                        mousePos,
                        new Vector2(vertex1Up.X, vertex1Up.Y - 40),
                        new Vector2(vertex2Up.X - 40, vertex2Up.Y),
                        new Vector2(vertex3Up.X + 40, vertex3Up.Y));

                    if (isHoveringTriangleUp && mousePress)
                    {
                        // The transition starts in the return phase from the room being left; the
                        // camera code picks it up next frame.
                        startingRoom = currentRoom;
                        isMoving = true;
                        isReturning = true; 
                        isSliding = false;
                        slideProgress = 0.0f;
                        
                        // Up decreases Ycord, down increases it, right increases Xcord and left
                        // decreases it.
                        currentRoom = allRooms[currentRoom.Xcord, currentRoom.Ycord - 1];
                    }
                    else if (isHoveringTriangleUp) 
                    {
                        Raylib.DrawTriangleLines(vertex1Up, vertex2Up, vertex3Up, Color.White);
                    }
                }

                // The right arrow sits at the right edge, vertically centred.
                if (currentRoom.PossibleMovements[1] == true)
                {
                    Vector2 vertex1Right = new Vector2(1920 - 20, 540);
                    Vector2 vertex2Right = new Vector2(1920 - 50, 540 - 20);
                    Vector2 vertex3Right = new Vector2(1920 - 50, 540 + 20);
                    Raylib.DrawTriangle(vertex1Right, vertex2Right, vertex3Right, Color.Black);
                    
                    // Updated safe clickable range: +40 pixels on all sides
                    bool isHoveringTriangleRight = Raylib.CheckCollisionPointTriangle(
                        mousePos, 
                        new Vector2(vertex1Right.X + 40, vertex1Right.Y),
                        new Vector2(vertex2Right.X, vertex2Right.Y - 40),
                        new Vector2(vertex3Right.X, vertex3Right.Y + 40));

                    if (isHoveringTriangleRight && mousePress)
                    {
                        startingRoom = currentRoom;
                        isMoving = true;
                        isReturning = true; 
                        isSliding = false;
                        slideProgress = 0.0f;

                        currentRoom = allRooms[currentRoom.Xcord + 1, currentRoom.Ycord];
                    }
                    else if (isHoveringTriangleRight) Raylib.DrawTriangleLines(vertex1Right, vertex2Right, vertex3Right, Color.White); // cool outline thing

                }

                // The down arrow sits at the bottom edge, horizontally centred.
                if (currentRoom.PossibleMovements[2] == true)
                {
                    Vector2 vertex1Down = new Vector2(1920 / 2, 1080 - 20);
                    Vector2 vertex2Down = new Vector2(1920 / 2 + 20, 1080 - 50);
                    Vector2 vertex3Down = new Vector2(1920 / 2 - 20, 1080 - 50);
                    Raylib.DrawTriangle(vertex1Down, vertex2Down, vertex3Down, Color.Black);

                    // Updated safe clickable range: +40 pixels on all sides
                    bool isHoveringTriangleDown = Raylib.CheckCollisionPointTriangle(
                        mousePos, 
                        new Vector2(vertex1Down.X, vertex1Down.Y + 40),
                        new Vector2(vertex2Down.X + 40, vertex2Down.Y),
                        new Vector2(vertex3Down.X - 40, vertex3Down.Y));

                    if (isHoveringTriangleDown && mousePress)
                    {
                        startingRoom = currentRoom;
                        isMoving = true;
                        isReturning = true; 
                        isSliding = false;
                        slideProgress = 0.0f;

                        currentRoom = allRooms[currentRoom.Xcord, currentRoom.Ycord + 1];
                    }
                    else if (isHoveringTriangleDown) Raylib.DrawTriangleLines(vertex1Down, vertex2Down, vertex3Down, Color.White);
                }
                
                // The left arrow sits at the left edge, vertically centred.
                if (currentRoom.PossibleMovements[3] == true)
                {
                    Vector2 vertex1Left = new Vector2(20, 1080 / 2);
                    Vector2 vertex2Left = new Vector2(50, 1080 / 2 + 20);
                    Vector2 vertex3Left = new Vector2(50, 1080 / 2 - 20);
                    Raylib.DrawTriangle(vertex1Left, vertex2Left, vertex3Left, Color.Black);

                    // Updated safe clickable range: +40 pixels on all sides
                    bool isHoveringTriangleLeft = Raylib.CheckCollisionPointTriangle(
                        mousePos, 
                        new Vector2(vertex1Left.X - 40, vertex1Left.Y),
                        new Vector2(vertex2Left.X, vertex2Left.Y + 40),
                        new Vector2(vertex3Left.X, vertex3Left.Y - 40));

                    if (isHoveringTriangleLeft && mousePress)
                    {
                        startingRoom = currentRoom;
                        isMoving = true;
                        isReturning = true; 
                        isSliding = false;
                        slideProgress = 0.0f;

                        currentRoom = allRooms[currentRoom.Xcord - 1, currentRoom.Ycord];
                    }
                    else if (isHoveringTriangleLeft) Raylib.DrawTriangleLines(vertex1Left, vertex2Left, vertex3Left, Color.White);
                }
            }
            
            // The intro branch always ends in continue, so isShowingIntro is false here, and C
            // toggles the debug readout.
            if (Raylib.IsKeyPressed(KeyboardKey.C) & isShowingIntro == false)
            {
                showCameraData = !showCameraData;
            }

            if (showCameraData)
            {
                // The debug readout uses raylib's default font and sits in the lower right.
                Raylib.DrawText("Camera position X: " + camera.Position.X, 1342, 701, 40, Color.Black);
                Raylib.DrawText("Camera position Y: " + camera.Position.Y, 1342, 761, 40, Color.Black);
                Raylib.DrawText("Camera position Z: " + camera.Position.Z, 1342, 821, 40, Color.Black);
                Raylib.DrawText("Camera target X: " + camera.Target.X, 1342, 901, 40, Color.Black);
                Raylib.DrawText("Camera target Y: " + camera.Target.Y, 1342, 961, 40, Color.Black);
                Raylib.DrawText("Camera target Z: " + camera.Target.Z, 1342, 1021, 40, Color.Black);

                Raylib.DrawText("FOV " + camera.FovY, 1342, 641, 40, Color.Black);
            }

            // The screen is dimmed at alpha 180 and the page centred: 600x850 gives x = 660, y =
            // 115, and the Close button sits at (1140, 55).
            if (showingBook)
            {
                Raylib.DrawRectangle(0, 0, 1920, 1080, new Color(0, 0, 0, 180));
                
                Texture2D currentBookTexture = bookPages[currentPageCount];
                int bookX = (1920 - currentBookTexture.Width) / 2;
                int bookY = (1080 - currentBookTexture.Height) / 2;

                Raylib.DrawTexture(currentBookTexture, bookX, bookY, Color.White);
   
                Rectangle closeButtonRec = new Rectangle(bookX + currentBookTexture.Width - 120, bookY - 60, 120, 45);
                bool hoveringClose = Raylib.CheckCollisionPointRec(mousePos, closeButtonRec);
                Raylib.DrawRectangleRec(closeButtonRec, hoveringClose ? Color.Red : new Color(150, 50, 50, 255));
                Raylib.DrawRectangleLinesEx(closeButtonRec, 2, Color.Black);
                Raylib.DrawTextEx(myWesternFont, "Close", new Vector2(closeButtonRec.X + 25, closeButtonRec.Y + 10), 25, 1f, Color.White);

                if (hoveringClose && mousePress)
                {
                    showingBook = false;
                }

                // Shows 1-based page over page count; for example, "1 / 2" until the third page is
                // unlocked.
                string pageIndicator = $"{currentPageCount + 1} / {maxPageCount + 1}";
                // Centred under the page by the measured text width, 25 px below its bottom edge.
                Vector2 sizeoftext = Raylib.MeasureTextEx(myWesternFont, pageIndicator, 25f, 1f); // left to right feels awkward, so I made
                                                                                                       // a dynamic calculation to center it around the book
                Raylib.DrawTextEx(myWesternFont, pageIndicator, 
                new Vector2(bookX + (currentBookTexture.Width - sizeoftext.X) / 2.0f, 
                            bookY + currentBookTexture.Height + 25),
                25f, 1f, Color.LightGray);

                // Back appears only past the first page, and Next only below maxPageCount, which
                // keeps currentPageCount inside 0..maxPageCount and within bookPages.
                if (currentPageCount > 0)
                {
                    Rectangle prevButtonRec = new Rectangle(bookX, bookY + currentBookTexture.Height + 15, 140, 45);
                    bool hoveringPrev = Raylib.CheckCollisionPointRec(mousePos, prevButtonRec);
                    Raylib.DrawRectangleRec(prevButtonRec, hoveringPrev ? Color.Gray : Color.DarkGray);
                    Raylib.DrawRectangleLinesEx(prevButtonRec, 2, Color.Black);
                    Raylib.DrawTextEx(myWesternFont, "<- Back", new Vector2(prevButtonRec.X + 25, prevButtonRec.Y + 10), 25, 1f, Color.White);

                    if (hoveringPrev && mousePress)
                    {
                        currentPageCount--;
                    }
                }

                if (currentPageCount < maxPageCount)
                {
                    Rectangle nextButtonRec = new Rectangle(bookX + currentBookTexture.Width - 140, bookY + currentBookTexture.Height + 15, 140, 45);
                    bool hoveringNext = Raylib.CheckCollisionPointRec(mousePos, nextButtonRec);
                    Raylib.DrawRectangleRec(nextButtonRec, hoveringNext ? Color.Gray : Color.DarkGray);
                    Raylib.DrawRectangleLinesEx(nextButtonRec, 2, Color.Black);
                    Raylib.DrawTextEx(myWesternFont, "Next ->", new Vector2(nextButtonRec.X + 25, nextButtonRec.Y + 10), 25, 1f, Color.White);

                    if (hoveringNext && mousePress)
                    {
                        currentPageCount++;
                        // The first visit to pages 1 and 2 each shows a dialog once. Page 2 also
                        // moves storyPhase to 2 and resets idle hints.
                        if (currentPageCount == 1 && !readAnyBookPages)
                        {
                            readAnyBookPages = true;
                            GameState.activeDialogText = "I know this handwriting.\nIt's my grandfather's...\nIt seems like he's trying to lead me somewhere...";
                        }
                        if (currentPageCount == 2 && !readSecondPage)
                        {
                            readSecondPage = true;
                            GameState.activeDialogText = "I want to see that medal for myself. He never left his true treasures out in the open.\nThey were always kept close to where he slept, locked away behind a sequence of numbers.";

                            GameState.storyPhase = 2;
                            GameState.hintTimer = 0f;
                            GameState.hintLevel = 0;
                        }
                    }
                }
                // The browsing tip replaces any pending dialog text the first time the book is
                // shown.
                if (initialHintMessage)
                {
                    GameState.activeDialogText = "TIP: You can use the Back and Next buttons to browse the book.\n\nYou can also use the on-screen arrows to move between rooms.";
                    initialHintMessage = false;
                }
            }

            if (!string.IsNullOrEmpty(GameState.activeDialogText))
            {
                // UI.dialogWindow draws the text and returns false once it should close; clearing
                // the text is what ends dialogIsActive from the next frame.
                bool shouldStayOpen = UI.dialogWindow(GameState.activeDialogText);
                if (!shouldStayOpen)
                {
                    GameState.activeDialogText = "";
                }
            }

            if (fadeOutTriggered)
            {
                // At 0.5 per second the black overlay takes 2 s to clear. It draws over the scene
                // and UI but under the ending and the cursor.
                overlayFadeOut -= Raylib.GetFrameTime() * 0.5f; 
                if (overlayFadeOut <= 0.0f)
                {
                    overlayFadeOut = 0.0f;
                    fadeOutTriggered = false;
                }
                Color fadeColor = new Color(0, 0, 0, (int)(overlayFadeOut * 255));
                Raylib.DrawRectangle(0, 0, 1920, 1080, fadeColor);
            }

            if (interactableObject.TriggerEnding)
            {
                // Once set, the ending overlay and photo are drawn every frame on top of
                // everything except the cursor.
                Raylib.DrawRectangle(0, 0, 1920, 1080, new Color(0, 0, 0, 245));
                Raylib.DrawTexture(finalnifotka, 560, 240, Color.White);
            }

            // The cursor circle is drawn last so it stays above every overlay.
            Raylib.DrawCircle((int)Raylib.GetMousePosition().X, (int)Raylib.GetMousePosition().Y, 10f, Color.Black);
            
            Raylib.EndDrawing();
        }

        // This runs after the loop exits. Textures are released and the renderer disposed before
        // CloseWindow, because the graphics context is destroyed with the window.
        UI.Unload();
        Raylib.UnloadTexture(invLight);
        Raylib.UnloadTexture(invDark);
        Raylib.UnloadTexture(weightIcon);
        Raylib.UnloadTexture(filmIcon);
        Raylib.UnloadTexture(safeFilmRollIcon);
        Raylib.UnloadTexture(wheelIcon);
        Raylib.UnloadTexture(finalnifotka);
        Raylib.UnloadTexture(invGlow);
        
        foreach (Texture2D pageTexture in bookPages)
        {
            Raylib.UnloadTexture(pageTexture);
        }
        toon.Dispose();
        Raylib.CloseWindow();

        // Local helper capturing toon and allObjectsInRooms. It is declared after the loop but
        // called before it, which is valid for a local function once toon has been assigned. It
        // loads and registers the model, builds an animated object and adds it to the master list.
        interactableObject makeAnimatedObject(string name, string path, Color color, Color hover, char axis, float dist, float speed, bool onlyAnimatedOnce = false)
        {
            Model m = Raylib.LoadModel(path);
            toon.Register(m);
            interactableObject obj = new interactableObject(name, color, m, hover, axis, dist, speed, onlyAnimatedOnce);
            allObjectsInRooms.Add(obj);
            return obj;
        }

        // Loads and registers the model, builds an object with the collectable and close-up
        // constructor, and adds it to the master list.
        interactableObject makeObject(string name, string path, Color color, Color hover, bool isCollectable, bool canBeClosedUp)
        {
            Model m = Raylib.LoadModel(path);
            toon.Register(m);
            interactableObject obj = new interactableObject(name, color, m, hover, isCollectable, canBeClosedUp);
            allObjectsInRooms.Add(obj);
            
            return obj;
        }

        // Same as makeObject but leaves the object out of allObjectsInRooms; callers store it in a
        // parent's AttachedObjects or pass it on.
        interactableObject makeInteractableRelatedObjects(string name, string path, Color color, Color hover, bool isCollectable, bool canBeClosedUp)
        {
            Model m = Raylib.LoadModel(path);
            toon.Register(m);
            interactableObject obj = new interactableObject(name, color, m, hover, isCollectable, canBeClosedUp);
            
            return obj;
        }
    }
}
