using System.Numerics;
using Raylib_cs;

namespace WhatRemains.rendering;

/// Toon vykreslovani se dvema pruchody a kompozici:
///
///   1) beauty   - posterizovane smerove svetlo + tvrdy odlesk + rim svetlo
///   2) data     - normaly (octahedral) + hloubka do jedne textury
///   3) composite- detekce hran z data textury (Robertsuv kriz) a kontura pres beauty
public sealed class ToonRenderer : IDisposable
{
    /// <summary>
    /// Distance mapped to depth 1.0 in the data pass. Example: a point 50 units away stores 0.25;
    /// anything beyond 200 clamps to 1, and edges there are lost.
    /// </summary>
    private const float FarPlane = 200f; // posila se do data shaderu jako uFar
    private int _width;
    private int _height;

    /// <summary>
    /// Both targets always have the same size, so the composite samples them with the same texel
    /// step.
    /// </summary>
    private RenderTexture2D _beauty;
    private RenderTexture2D _data;

    private Shader _toonShader;
    private Shader _dataShader;
    private Shader _postShader;

    // uniform lokace (ziskavaji se jednou)
    private int _locLightDir, _locLightColor, _locAmbient, _locViewPos;
    private int _locBands, _locSpecSize, _locSpecStrength;
    private int _locRimPower, _locRimStrength, _locRimColor;
    private int _locDataViewPos, _locDataFar, _locDataTex;
    private int _locTexel, _locOutlineColor;
    private int _locThickness, _locDepthThreshold, _locNormalThreshold, _locOutlineStrength, _locEnabled;

    private bool _disposed;

    /// Zda se ma kreslit kontura. False = kompozice vykresli jen beauty pruchod.
    public bool OutlinesEnabled { get; set; } = true;

    /// Smer svetla (kam sviti) - vsude stejny
    public Vector3 LightDirection { get; set; } = new(-0.35f, -1f, -0.5f);
    public Vector3 LightColor { get; set; } = new(0.74f, 0.70f, 0.62f);
    public Vector3 AmbientColor { get; set; } = new(0.26f, 0.28f, 0.36f);
    public Vector3 RimColor { get; set; } = new(0.45f, 0.55f, 0.75f);

    /// Pocet pasem difuzniho osvetleni. 3-4 je typicky toon look.
    public float Bands { get; set; } = 4f;

    public float SpecularSize { get; set; } = 96f;
    public float SpecularStrength { get; set; } = 0f; // 0 = bez odlesku

    public float RimPower { get; set; } = 0.6f;
    public float RimStrength { get; set; } = 0f; // 0 = bez rim svetla
    public Vector3 OutlineColor { get; set; } = new(0.03f, 0.03f, 0.05f);

    /// Tloustka obrysu v pixelech (1.0-1.5 pro naturalni look).
    public float OutlineThickness { get; set; } = 1.4f;
    /// Prah relativniho skoku hloubky mezi sousednimi pixely.
    public float DepthThreshold { get; set; } = 0.045f;
    /// Prah rozdilu normal mezi diagonalnimi sousedy.
    public float NormalThreshold { get; set; } = 0.4f;
    /// Tvrdost obrysu 0.5-3.0
    public float OutlineStrength { get; set; } = 1.0f;

    // Registrovane modely, kterym se prepina shader mezi pruchody.
    private readonly List<Model> _models = new();

    public ToonRenderer(int width, int height)
    {
        _width = width;
        _height = height;

        _toonShader = Raylib.LoadShaderFromMemory(ToonShaderSources.ToonVertex, ToonShaderSources.ToonFragment);
        _dataShader = Raylib.LoadShaderFromMemory(ToonShaderSources.DataVertex, ToonShaderSources.DataFragment);
        _postShader = Raylib.LoadShaderFromMemory(ToonShaderSources.PostVertex, ToonShaderSources.PostFragment);

        CacheUniformLocations();
        CreateTargets(width, height);
    }

    private void CacheUniformLocations()
    {
        _locLightDir = Raylib.GetShaderLocation(_toonShader, "uLightDir");
        _locLightColor = Raylib.GetShaderLocation(_toonShader, "uLightColor");
        _locAmbient = Raylib.GetShaderLocation(_toonShader, "uAmbient");
        _locViewPos = Raylib.GetShaderLocation(_toonShader, "uViewPos");
        _locBands = Raylib.GetShaderLocation(_toonShader, "uBands");
        _locSpecSize = Raylib.GetShaderLocation(_toonShader, "uSpecSize");
        _locSpecStrength = Raylib.GetShaderLocation(_toonShader, "uSpecStrength");
        _locRimPower = Raylib.GetShaderLocation(_toonShader, "uRimPower");
        _locRimStrength = Raylib.GetShaderLocation(_toonShader, "uRimStrength");
        _locRimColor = Raylib.GetShaderLocation(_toonShader, "uRimColor");

        _locDataViewPos = Raylib.GetShaderLocation(_dataShader, "uViewPos");
        _locDataFar = Raylib.GetShaderLocation(_dataShader, "uFar");

        _locDataTex = Raylib.GetShaderLocation(_postShader, "uData");
        _locTexel = Raylib.GetShaderLocation(_postShader, "uTexel");
        _locOutlineColor = Raylib.GetShaderLocation(_postShader, "uOutlineColor");
        _locThickness = Raylib.GetShaderLocation(_postShader, "uThickness");
        _locDepthThreshold = Raylib.GetShaderLocation(_postShader, "uDepthThreshold");
        _locNormalThreshold = Raylib.GetShaderLocation(_postShader, "uNormalThreshold");
        _locOutlineStrength = Raylib.GetShaderLocation(_postShader, "uOutlineStrength");
        _locEnabled = Raylib.GetShaderLocation(_postShader, "uEnabled");

        // FarPlane is constant, so it is uploaded once here rather than every frame.
        Raylib.SetShaderValue(_dataShader, _locDataFar, FarPlane, ShaderUniformDataType.Float);
    }

    private void CreateTargets(int width, int height)
    {
        _beauty = Raylib.LoadRenderTexture(width, height);

        _data = Raylib.LoadRenderTexture(width, height);
        // NEAREST + CLAMP - filtrovane texture dava nesmyslna data na hranach
        Raylib.SetTextureFilter(_data.Texture, TextureFilter.Point);
        Raylib.SetTextureWrap(_data.Texture, TextureWrap.Clamp);

        // Beauty is point-sampled too, so composite pixels line up one to one with data texels.
        Raylib.SetTextureFilter(_beauty.Texture, TextureFilter.Point);
        Raylib.SetTextureWrap(_beauty.Texture, TextureWrap.Clamp);
    }

    /// Zaregistruje model a priradi mu toon shader; pri vykreslovani se mu
    /// shader prepina mezi pruchody.
    public void Register(Model model)
    {
        _models.Add(model);
        // The shader is written through the material pointer, so copies of this model held
        // elsewhere draw with it as well.
        AssignShader(model, _toonShader);
    }

    /// Prirad shader vsem materialum modelu. raylib umi vice materialu na jednom modelu.
    private static void AssignShader(Model model, Shader shader)
    {
        var materials = model.MaterialsAsSpan();
        for (int i = 0; i < materials.Length; i++)
            materials[i].Shader = shader;
    }

    private void AssignShaderToAll(Shader shader)
    {
        for (int i = 0; i < _models.Count; i++)
            AssignShader(_models[i], shader);
    }

    /// Vykresli scenu do beauty a data textury.
    ///
    /// drawScene se vola dvakrat - jednou s toon shaderem, jednou s data shaderem.
    public void RenderScene(Camera3D camera, Color background, Action drawScene)
    {
        int screenWidth = Raylib.GetScreenWidth();
        int screenHeight = Raylib.GetScreenHeight();

        // Targets are rebuilt only when the window size has changed. Resize also ignores a zero
        // size.
        if (screenWidth != _width || screenHeight != _height)
            Resize(screenWidth, screenHeight);

        // Uploaded before drawing, because every draw in the pass reads the current uniform
        // values.
        UploadToonUniforms(camera);

        AssignShaderToAll(_toonShader);

        Raylib.BeginTextureMode(_beauty);
        Raylib.ClearBackground(background);
        Raylib.BeginMode3D(camera);
        drawScene();
        Raylib.EndMode3D();
        Raylib.EndTextureMode();

        // -------- Data pass: normaly + hloubka ---------
        Raylib.SetShaderValue(_dataShader, _locDataViewPos, camera.Position, ShaderUniformDataType.Vec3);
        AssignShaderToAll(_dataShader);

        Raylib.BeginTextureMode(_data);
        // This clear decodes as a normal near +Z at depth 1.0 (B=255 gives hi 1, A=0 gives lo 0).
        // Silhouettes against empty space therefore show a depth jump.
        Raylib.ClearBackground(new Color(128, 128, 255, 0));
        Raylib.BeginMode3D(camera);
        // Blending vypnut - alfa kanal nese cast hloubky a nesmi se michat.
        Rlgl.DisableColorBlend();
        drawScene();
        // Re-enabled right away so that later drawing blends normally.
        Rlgl.EnableColorBlend();
        Raylib.EndMode3D();
        Raylib.EndTextureMode();

        // Leaves the models on the toon shader, so drawing outside RenderScene still uses it.
        AssignShaderToAll(_toonShader);
    }

    private void UploadToonUniforms(Camera3D camera)
    {
        Vector3 dir = LightDirection;
        // A zero vector cannot be normalized, so straight down is used instead.
        dir = dir.LengthSquared() > 1e-8f ? Vector3.Normalize(dir) : -Vector3.UnitY;

        Raylib.SetShaderValue(_toonShader, _locLightDir, dir, ShaderUniformDataType.Vec3);
        Raylib.SetShaderValue(_toonShader, _locLightColor, LightColor, ShaderUniformDataType.Vec3);
        Raylib.SetShaderValue(_toonShader, _locAmbient, AmbientColor, ShaderUniformDataType.Vec3);
        Raylib.SetShaderValue(_toonShader, _locViewPos, camera.Position, ShaderUniformDataType.Vec3);

        Raylib.SetShaderValue(_toonShader, _locRimColor, RimColor, ShaderUniformDataType.Vec3);

        // At least one band; zero would make posterize divide by zero.
        Raylib.SetShaderValue(_toonShader, _locBands, MathF.Max(Bands, 1f), ShaderUniformDataType.Float);
        Raylib.SetShaderValue(_toonShader, _locSpecSize, SpecularSize, ShaderUniformDataType.Float);
        Raylib.SetShaderValue(_toonShader, _locSpecStrength, SpecularStrength, ShaderUniformDataType.Float);
        Raylib.SetShaderValue(_toonShader, _locRimPower, RimPower, ShaderUniformDataType.Float);
        Raylib.SetShaderValue(_toonShader, _locRimStrength, RimStrength, ShaderUniformDataType.Float);
    }

    /// Presune scenu z render textury do aktualniho backbufferu + outline shader.
    public void DrawComposite()
    {
        // One texel in UV units, e.g. 1/1280 for a target 1280 wide. The shader scales it by the
        // thickness.
        Raylib.SetShaderValue(_postShader, _locTexel, new Vector2(1f / _width, 1f / _height), ShaderUniformDataType.Vec2);
        Raylib.SetShaderValue(_postShader, _locOutlineColor, OutlineColor, ShaderUniformDataType.Vec3);
        Raylib.SetShaderValue(_postShader, _locThickness, OutlineThickness, ShaderUniformDataType.Float);
        // The floor keeps the smoothstep range non-empty; at 0 both of its edges would coincide.
        Raylib.SetShaderValue(_postShader, _locDepthThreshold, MathF.Max(DepthThreshold, 0.0001f), ShaderUniformDataType.Float);
        Raylib.SetShaderValue(_postShader, _locNormalThreshold, MathF.Max(NormalThreshold, 0.0001f), ShaderUniformDataType.Float);
        Raylib.SetShaderValue(_postShader, _locOutlineStrength, OutlineStrength, ShaderUniformDataType.Float);
        Raylib.SetShaderValue(_postShader, _locEnabled, OutlinesEnabled ? 1f : 0f, ShaderUniformDataType.Float);

        Raylib.BeginShaderMode(_postShader);
        // Set after BeginShaderMode; texture0 comes from the texture being drawn.
        Raylib.SetShaderValueTexture(_postShader, _locDataTex, _data.Texture);

        // render textura je vertikalne prevracena - zaporna vyska obdelniku ji otoci
        Raylib.DrawTextureRec(
            _beauty.Texture,
            new Rectangle(0, 0, _beauty.Texture.Width, -_beauty.Texture.Height),
            Vector2.Zero,
            Color.White
        );
        // Ends the post shader so that later 2D drawing uses the default shader.
        Raylib.EndShaderMode();
    }

    /// Znovu vytvori render textury pri zmene velikosti okna.
    public void Resize(int width, int height)
    {
        // A zero or negative size would make invalid render textures; the current targets are
        // kept.
        if (width <= 0 || height <= 0) return;
        if (width == _width && height == _height) return;

        // The old targets are freed before new ones are made, so GPU memory is not leaked on every
        // resize.
        Raylib.UnloadRenderTexture(_beauty);
        Raylib.UnloadRenderTexture(_data);

        _width = width;
        _height = height;
        CreateTargets(width, height);
    }

    /// Uvolni textury a shadery. Volat pred CloseWindow.
    public void Dispose()
    {
        // Idempotent: a second call returns early instead of unloading handles that are already
        // freed.
        if (_disposed) return;
        _disposed = true;

        Raylib.UnloadRenderTexture(_beauty);
        Raylib.UnloadRenderTexture(_data);
        Raylib.UnloadShader(_toonShader);
        Raylib.UnloadShader(_dataShader);
        Raylib.UnloadShader(_postShader);
        // Only the list is cleared; the models themselves are not unloaded here.
        _models.Clear();
    }
}
