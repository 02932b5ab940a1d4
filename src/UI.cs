using System.Linq;
using Raylib_cs;
using System.Numerics;

namespace WhatRemains;
public static class UI
{
    
    /// <summary>
    /// Glyph set baked into the font atlas. A character not listed here has no glyph of its own in
    /// customFont, so dialog text should stay within this set.
    /// </summary>
    private static string czechChars = " abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZáéíóúýčďěňřšťžůÁÉÍÓÚÝČĎĚŇŘŠŤŽŮ0123456789.,!?-+*/=()[]{}:;\"'@#$%^&_";
    /// <summary>
    /// Every char listed is a single UTF-16 unit, so the cast yields its codepoint directly.
    /// </summary>
    private static int[] codepoints = czechChars.Select(c => (int)c).ToArray();
    public static Font customFont;
    private static bool isInitialized = false;
    /// <summary>
    /// Repeated calls do nothing until Unload clears the flag. The atlas is built at 32 px but
    /// drawn at 38 and 24, so glyphs are scaled and the bilinear filter smooths that.
    /// </summary>
    public static void Initialize() 
    {
        if (!isInitialized)
        {
            // Resolving against the executable folder finds the font whatever the working
            // directory is.
            string exePath = AppDomain.CurrentDomain.BaseDirectory;                    
            string path = Path.Combine(exePath, "Fredoka-Regular.ttf");

            customFont = Raylib.LoadFontEx(path, 32, codepoints, codepoints.Length); 

            Raylib.SetTextureFilter(customFont.Texture, TextureFilter.Bilinear);
            isInitialized = true;
        }
    }
    /// <summary>
    /// Clearing the flag lets a later Initialize load the font again.
    /// </summary>
    public static void Unload()
    {
        if (isInitialized)
        {
            Raylib.UnloadFont(customFont);
            isInitialized = false;
        }
    }
    
   // Stavové proměnné pro animaci
    private static string _currentDialogText = "";
    private static int _visibleChars = 0;      // Kolik znaků je už nyní vidět
    private static float _typeTimer = 0f;      // Interní časovač pro frekvenci psaní

// Jak rychle se písmenka objevují (nižší číslo = rychlejší psaní)
    private static float _timePerChar = 0.04f; // 40 milisekundy na znak

    /// <summary>
    /// Call once per frame while a dialog is shown. Returns true while it stays open, and false on
    /// the frame the player closes it; nothing is drawn on that frame.
    /// </summary>
    public static bool dialogWindow(string text)
    {
        // Pokud dorazil nový text (přišel jiný NPC nebo jiný signál), resetujeme animaci
        if (text != _currentDialogText)
        {
            _currentDialogText = text;
            _visibleChars = 0;
            _typeTimer = 0f;
        }

        // --- 1. ŘÍZENÍ ANIMACE (Postupné psaní) ---
        if (_visibleChars < _currentDialogText.Length)
        {
            // The loop below can reveal several chars in one frame. A 0.1 s frame at 0.04 s per
            // char shows 2 chars and carries 0.02 s over.
            _typeTimer += Raylib.GetFrameTime(); // Přidá uplynulý čas od posledního snímku

            // Pokud už uplynulo dostatek času pro vypsání dalšího znaku
            while (_typeTimer >= _timePerChar && _visibleChars < _currentDialogText.Length)
            {
                _visibleChars++;       // Vypíšeme o jedno písmenko navíc
                _typeTimer -= _timePerChar; // Odečteme spotřebovaný čas
            }
        }

        // --- 2. NASTAVENÍ GEOMETRIE A MYŠI ---
        int screenWidth = Raylib.GetScreenWidth();
        int screenHeight = Raylib.GetScreenHeight();

        float margin = 40f;
        float padding = 25f;
        float boxHeight = 160f;

        // Anchored to the bottom edge; on a 1280x720 screen this is (40, 520, 1200, 160).
        Rectangle boxRec = new Rectangle(
            margin, 
            screenHeight - boxHeight - margin, 
            screenWidth - (margin * 2), 
            boxHeight
        );

        // Read before the click check, so one click either finishes typing or closes, never both.
        // An empty text counts as typed at once.
        bool isFullyTyped = _visibleChars >= _currentDialogText.Length;

        // Kliknutí levým tlačítkem myši
        if (Raylib.IsMouseButtonPressed(MouseButton.Left))
        {
            if (!isFullyTyped)
            {
                // "Preskočení" animace - ihned dopíšeme celý zbytek textu
                _visibleChars = _currentDialogText.Length;
            }
            else
            {
                // Text je celý vypsaný a uživatel klikl -> dialog se opravdu zavře
                _currentDialogText = ""; // Vyčistíme pro příští dialog
                // The text was cleared, so showing the same text again later restarts the
                // animation.
                return false;
            }
        }
        

        // --- 3. VYKRESLENÍ (Grafika) ---
        Color bgColor = Raylib.Fade(Color.Black, 0.85f);
        Raylib.DrawRectangleRounded(boxRec, 0.15f, 10, bgColor);
        Raylib.DrawRectangleRoundedLinesEx(boxRec, 0.15f, 10, 2f, Color.LightGray);

        if (_visibleChars > 0)
        {
            Vector2 textPos = new Vector2(boxRec.X + padding, boxRec.Y + padding);
            // Vyřízneme jen tu část řetězce, která je aktuálně animovaně odkrytá
            string animatedText = _currentDialogText.Substring(0, _visibleChars);
            
            // Drawn from the top-left corner without wrapping; only line breaks inside the text
            // start new lines.
            Raylib.DrawTextEx(customFont, animatedText, textPos, 38, 2f, Color.White);
        }

        // --- 4. BLIKAJÍCÍ POKRAČOVAT (Only když je text kompletně vypsán) ---
        if (isFullyTyped)
        {
            // The sine is mapped to an alpha of 0..1, giving one blink about every 1.57 s (2π/4).
            float alpha = (float)(Math.Sin(Raylib.GetTime() * 4.0) * 0.5 + 0.5);
            Color fadeColor = Raylib.Fade(Color.Gray, alpha);
            string contText = "Click to continue...";
            
            Vector2 hintSize = Raylib.MeasureTextEx(customFont, contText, 24, 2);
            // The measured width is subtracted so the hint ends one padding short of the box's
            // right edge.
            Raylib.DrawTextEx(customFont, contText, new Vector2(boxRec.X + boxRec.Width - hintSize.X - padding, boxRec.Y + boxRec.Height - padding - 5f), 24, 2f, fadeColor);
        }

        return true; 
    }
    
}
