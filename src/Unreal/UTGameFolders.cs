/*
 * Folder kinds passed to GetFolder, numbered 0 through 8 in declaration order.
 */
namespace DorriTia.Unreal
{
    public enum UTGameFolders
    {
        Cache,
        Maps,
        Textures,
        Sounds,
        Music,
        StaticMeshes,
        Animations,
        ForceFeedback,
        System
    }
}
