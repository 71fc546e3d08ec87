using UnityEngine;
using static Build;

public static partial class Scenes
{
    static void RegisterLevels()
    {
        for (int w = 0; w < 4; w++)
            for (int l = 0; l < 10; l++)
                Host.RegisterScene(Content.LevelScene(w, l), () => { });
    }
}
