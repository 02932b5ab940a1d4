/*
 * Holds GLSL 330 source strings for a three-pass outline look. The toon pass lights the scene with
 * banded diffuse, a hard highlight and a rim. The data pass writes each pixel's octahedral normal
 * into RG and its packed view distance into BA. The post pass reads the lit image from texture0
 * and that data from uData, detects depth and normal jumps between diagonal neighbours, and blends
 * the outline color over the edges. The data pass's encoding must stay in step with the post
 * pass's decoding.
 */
namespace WhatRemains.rendering;

/// <summary>
/// Zdrojove kody shaderu pro NPR stylizaci (low-poly cartoon look).
///
///   1) toon shader: barva s plochym tonem
///   2) datovy shader: normala (octahedral) + hloubka pixelu
///   3) postprocess nad daty pouzije Robertsuv kriz a obkresli
///      siluety a hrany do zadane barvy.
///
/// Toon shader: diffuse i spec jsou tvrde, posterizovane do pasem,
/// rim light oddeluje objekty od pozadi.
/// </summary>
internal static class ToonShaders
{
    /// <summary>
    /// Position and normal go to world space for lighting. The normal is multiplied with w = 0 so
    /// translation in matNormal has no effect. gl_Position uses mvp directly, and the outputs match
    /// ToonFragment's inputs by name.
    /// </summary>
    public const string ToonVertex = @"
#version 330

in vec3 vertexPosition;
in vec2 vertexTexCoord;
in vec3 vertexNormal;
in vec4 vertexColor;

uniform mat4 mvp;
uniform mat4 matModel;
uniform mat4 matNormal;

out vec3 fragPosition;
out vec2 fragTexCoord;
out vec3 fragNormal;
out vec4 fragColor;

void main()
{
    fragPosition = vec3(matModel * vec4(vertexPosition, 1.0));
    fragTexCoord = vertexTexCoord;
    fragNormal   = normalize(vec3(matNormal * vec4(vertexNormal, 0.0)));
    fragColor    = vertexColor;

    gl_Position = mvp * vec4(vertexPosition, 1.0);
}
";
    
    /// <summary>
    /// posterize rounds to the nearest band and softens the step by the screen-space width. With x
    /// = 0.6 and 3 bands, s = 1.8 and fract 0.8 is above 0.5, so the result is about 2/3. The
    /// highlight threshold is 0.5 raised to 1/uSpecSize: size 1 gives 0.5 and size 4 gives about
    /// 0.84, so a larger size narrows the highlight. The rim shows where 1 − N·V exceeds 1 −
    /// uRimPower. The output alpha is always 1, so albedo alpha is dropped.
    /// </summary>
    public const string ToonFragment = @"
#version 330

in vec3 fragPosition;
in vec2 fragTexCoord;
in vec3 fragNormal;
in vec4 fragColor;

// raylib je plni automaticky
uniform sampler2D texture0;
uniform vec4 colDiffuse;

uniform vec3  uLightDir;      // smer, KAM svetlo sviti (uz normalizovany)
uniform vec3  uLightColor;
uniform vec3  uAmbient;
uniform vec3  uViewPos;
uniform float uBands;
uniform float uSpecSize;
uniform float uSpecStrength;
uniform float uRimPower;
uniform float uRimStrength;
uniform vec3  uRimColor;

out vec4 finalColor;

// Kvantizace do uBands pasem. Misto step() pouzivame smoothstep se sirkou
// odvozenou z fwidth() - hranice pasem tim padem nealiasuji pri naklaneni kamery.
float posterize(float x, float bands)
{
    float s = x * bands;
    float w = max(fwidth(s) * 0.5, 0.0001);
    return (floor(s) + smoothstep(0.5 - w, 0.5 + w, fract(s))) / bands;
}

void main()
{
    vec4 albedo = texture(texture0, fragTexCoord) * colDiffuse * fragColor;

    vec3  N = normalize(fragNormal);
    if (!gl_FrontFacing) N = -N;   // interier mistnosti - divame se na zadni steny

    // Smerove svetlo: L je vsude stejne a nezavisi na pozici pixelu. Diky tomu
    // dostane cela rovna plocha JEDEN plochy ton - zadny utlum podle vzdalenosti,
    // zadne kulate svetelne kaluze na stenach a podlaze.
    vec3  L = normalize(-uLightDir);
    vec3  V = normalize(uViewPos - fragPosition);
    vec3  H = normalize(L + V);

    float diffuse = posterize(max(dot(N, L), 0.0), uBands);

    // Tvrdy toon odlesk - jeden ostry blik, zadny plynuly gradient.
    // Prahujeme primo dot(N,H), ne pow(...) - pri velkem uSpecSize se pow meni
    // tak prudce, ze by fwidth() vratil obrovskou sirku a okraj by se rozmazal.
    float ndh     = max(dot(N, H), 0.0);
    float specCut = pow(0.5, 1.0 / max(uSpecSize, 1.0));
    float specW   = max(fwidth(ndh), 0.0001);
    float spec    = smoothstep(specCut - specW, specCut + specW, ndh) * uSpecStrength;

    // Rim light - oddeluje objekty od pozadi i tam, kde outline nedosahne.
    // Prah je taky tvrdy (sirka jen z fwidth) - mekky prechod by delal
    // rozmazany zavoj pres cele steny a zabijel by cel look.
    float rimRaw = 1.0 - max(dot(N, V), 0.0);
    float rimEdge = 1.0 - uRimPower;
    float rimW   = max(fwidth(rimRaw), 0.002);
    float rim    = smoothstep(rimEdge - rimW, rimEdge + rimW, rimRaw) * uRimStrength;

    vec3 lit   = uAmbient + uLightColor * diffuse;
    vec3 color = albedo.rgb * lit + uLightColor * spec + uRimColor * rim;

    finalColor = vec4(color, 1.0);
}
";

    /// <summary>
    /// Datovy pruchod: ulozi normalu + hloubku jako data pro outline post-process.
    /// </summary>
    public const string DataVertex = @"
#version 330

in vec3 vertexPosition;
in vec3 vertexNormal;

uniform mat4 mvp;
uniform mat4 matModel;
uniform mat4 matNormal;

out vec3 fragPosition;
out vec3 fragNormal;

void main()
{
    fragPosition = vec3(matModel * vec4(vertexPosition, 1.0));
    fragNormal   = normalize(vec3(matNormal * vec4(vertexNormal, 0.0)));

    gl_Position = mvp * vec4(vertexPosition, 1.0);
}
";

    /// <summary>
    /// Depth is the world distance to uViewPos divided by uFar, not clip depth, and anything beyond
    /// uFar saturates at 1. packDepth splits the depth into a coarse step and a remainder scaled by
    /// 255. For d = 0.5, hi = 127/255 and lo is about 0.5, and unpackDepth restores 127/255 +
    /// 0.5/255 = 0.5. octEncode divides by the L1 norm and folds the lower hemisphere, with the
    /// sign chosen per axis.
    /// </summary>
    public const string DataFragment = @"
#version 330

in vec3 fragPosition;
in vec3 fragNormal;

uniform vec3  uViewPos;
uniform float uFar;

out vec4 finalColor;

// Octahedral encoding: jednotkova normala -> 2 kanaly. Na 8 bitech to dava
// presnost radove 1 stupne, coz je pro detekci hran vic nez dost.
vec2 octEncode(vec3 n)
{
    n /= (abs(n.x) + abs(n.y) + abs(n.z));
    vec2 e = (n.z >= 0.0)
        ? n.xy
        : (1.0 - abs(n.yx)) * vec2(n.x >= 0.0 ? 1.0 : -1.0, n.y >= 0.0 ? 1.0 : -1.0);
    return e * 0.5 + 0.5;
}

// 16bitova hloubka do dvou 8bitovych kanalu (hi/lo byte)
vec2 packDepth(float d)
{
    d = clamp(d, 0.0, 1.0);
    float hi = floor(d * 255.0) / 255.0;
    float lo = (d - hi) * 255.0;
    return vec2(hi, lo);
}

void main()
{
    vec3 N = normalize(fragNormal);
    if (!gl_FrontFacing) N = -N;   // interier mistnosti = divame se na zadni steny

    float depth = length(fragPosition - uViewPos) / max(uFar, 0.0001);

    finalColor = vec4(octEncode(N), packDepth(depth));
}
";

    /// <summary>
    /// Pass-through for the full-screen post pass; texture coordinates reach PostFragment
    /// unchanged.
    /// </summary>
    public const string PostVertex = @"
#version 330

in vec3 vertexPosition;
in vec2 vertexTexCoord;
in vec4 vertexColor;

uniform mat4 mvp;

out vec2 fragTexCoord;
out vec4 fragColor;

void main()
{
    fragTexCoord = vertexTexCoord;
    fragColor    = vertexColor;

    gl_Position = mvp * vec4(vertexPosition, 1.0);
}
";

    /// <summary>
    /// When uEnabled is below 0.5, the scene is returned untouched. Samples lie uTexel × uThickness
    /// away along both diagonals: s0/s1 form one pair and s2/s3 the other. Depth jumps are divided
    /// by the nearest sample. For example, d0 = 0.20 and d1 = 0.22 with equal d2 and d3 give
    /// 0.02/0.20 = 0.1, which is a full edge at threshold 0.05. Perpendicular unit normals differ
    /// by about 1.41. The stronger of the two edges, times the strength and clamped, blends the
    /// outline color over the scene.
    /// </summary>
    public const string PostFragment = @"
#version 330

in vec2 fragTexCoord;
in vec4 fragColor;

uniform sampler2D texture0;   // beauty pruchod (raylib bindi sam)
uniform vec4 colDiffuse;
uniform sampler2D uData;      // normaly + hloubka

uniform vec2  uTexel;
uniform vec3  uOutlineColor;
uniform float uThickness;
uniform float uDepthThreshold;
uniform float uNormalThreshold;
uniform float uOutlineStrength;
uniform float uEnabled;

out vec4 finalColor;

vec3 octDecode(vec2 f)
{
    f = f * 2.0 - 1.0;
    vec3 n = vec3(f.x, f.y, 1.0 - abs(f.x) - abs(f.y));
    float t = max(-n.z, 0.0);
    n.xy += vec2(n.x >= 0.0 ? -t : t, n.y >= 0.0 ? -t : t);
    return normalize(n);
}

float unpackDepth(vec2 p) { return p.x + p.y / 255.0; }

void main()
{
    vec3 scene = texture(texture0, fragTexCoord).rgb;

    if (uEnabled < 0.5)
    {
        finalColor = vec4(scene, 1.0);
        return;
    }

    vec2 o = uTexel * max(uThickness, 0.0);

    // Ctyri diagonalni sousedi -> Robertsuv kriz (levnejsi nez plny Sobel)
    vec4 s0 = texture(uData, fragTexCoord + vec2(-o.x, -o.y));
    vec4 s1 = texture(uData, fragTexCoord + vec2( o.x,  o.y));
    vec4 s2 = texture(uData, fragTexCoord + vec2(-o.x,  o.y));
    vec4 s3 = texture(uData, fragTexCoord + vec2( o.x, -o.y));

    float d0 = unpackDepth(s0.ba);
    float d1 = unpackDepth(s1.ba);
    float d2 = unpackDepth(s2.ba);
    float d3 = unpackDepth(s3.ba);

    // Relativni rozdil (deleno nejblizsim vzorkem), aby prah fungoval stejne
    // blizko i daleko a nevznikaly hrany na podlaze videne pod ostrym uhlem.
    float dNear = max(min(min(d0, d1), min(d2, d3)), 1e-4);
    float depthEdge = length(vec2(d1 - d0, d3 - d2)) / dNear;
    depthEdge = smoothstep(uDepthThreshold, uDepthThreshold * 2.0, depthEdge);

    vec3 n0 = octDecode(s0.rg);
    vec3 n1 = octDecode(s1.rg);
    vec3 n2 = octDecode(s2.rg);
    vec3 n3 = octDecode(s3.rg);

    float normalEdge = sqrt(dot(n1 - n0, n1 - n0) + dot(n3 - n2, n3 - n2));
    normalEdge = smoothstep(uNormalThreshold, uNormalThreshold * 2.0, normalEdge);

    float edge = clamp(max(depthEdge, normalEdge) * uOutlineStrength, 0.0, 1.0);

    finalColor = vec4(mix(scene, uOutlineColor, edge), 1.0);
}
";
}
