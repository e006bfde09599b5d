// Stand-in for UnityEngine's LayerMask (the engine is not on this machine): the project's layer names are not on
// this machine, so a fixed table holds the ones src names (player 8, enemy 9, UI 16, UI2 17, Loading 18,
// LOD_low 20, LOD_high 21).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[8] = "player";
            s_Names[9] = "enemy";
            s_Names[16] = "UI";
            s_Names[17] = "UI2";
            s_Names[18] = "Loading";
            s_Names[20] = "LOD_low";
            s_Names[21] = "LOD_high";
        }

        // The layer's index, or -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_Names.Length; i++)
            {
                if (s_Names[i] == layerName) return i;
            }
            return -1;
        }

        // The layer's name, or "" for an unnamed layer.
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_Names.Length) return "";
            return s_Names[layer] ?? "";
        }
    }
}
