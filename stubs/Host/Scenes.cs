// Stand-in for the game's scenes, which are not here: for each scene the files load, its root scripts in the order their Awake needs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public const string Boot = "Intro";

        private static readonly Dictionary<string, Type[]> table = new Dictionary<string, Type[]>
        {
        };

        // Each root script gets one object named after it; those objects stand for the missing scene data.
        public static bool Build(string scene)
        {
            Type[] roots;
            if (!table.TryGetValue(scene, out roots)) return false;
            foreach (Type type in roots) EngineLoop.CreateSceneObject(type);
            return true;
        }
    }
}
