using Raylib_cs;

namespace WhatRemains.rendering;

/// Pomocne metody nad Model z Raylib-cs.
public static class ModelExtensions
{
    /// Zapisovatelny pohled na materialy modelu (model.Materials, model.MaterialCount polozek).
    public static unsafe Span<Material> MaterialsAsSpan(this Model model)
    {
        return new Span<Material>(model.Materials, model.MaterialCount);
    }
}
