/*
 * Option enums for the mesh-combining tools: lightmap UV handling, logging, output target, texture
 * packing, validation, accepted objects and renderer type.
 */
namespace DigitalOpus.MB.Core {

    public enum MB2_LightmapOptions {
        preserve_current_lightmapping,
        ignore_UV2,
        copy_UV2_unchanged,
        generate_new_UV2_layout,
        copy_UV2_unchanged_to_separate_rects,
    }

    public enum MB2_LogLevel {
        none,
        error,
        warn,
        info,
        debug,
        trace,
    }

    public enum MB2_OutputOptions {
        bakeIntoSceneObject,
        bakeMeshAssetsInPlace,
        bakeIntoPrefab,
    }

    public enum MB2_PackingAlgorithmEnum {
        UnitysPackTextures,
        MeshBakerTexturePacker,
        MeshBakerTexturePacker_Fast,
    }

    public enum MB2_ValidationLevel {
        none,
        quick,
        robust,
    }

    public enum MB_ObjsToCombineTypes {
        prefabOnly,
        sceneObjOnly,
        dontCare,
    }

    /// <summary>
    /// Shares names with MB2_OutputOptions in another order: bakeIntoPrefab is 0 here but 2 there,
    /// so casting between them by number changes meaning.
    /// </summary>
    public enum MB_OutputOptions {
        bakeIntoPrefab,
        bakeMeshsInPlace,
        bakeTextureAtlasesOnly,
        bakeIntoSceneObject,
    }

    public enum MB_RenderType {
        meshRenderer,
        skinnedMeshRenderer,
    }
}
