/*
 * An asset holding the list of skins. Each skin has a name, a main sprite set, optional sets
 * picked at random, and an opened flag kept in PlayerPrefs under a key built from the name. Two
 * skins with the same name would share one flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo
{
    [CreateAssetMenu(fileName = "SkinStore", menuName = "SkinStore")]
    public class SkinStore : ScriptableObject
    {
        public List<Skin> skins = new List<Skin>();
    }

    [Serializable]
    public class Skin
    {
        public string name;
        [SerializeField] private SkinSprites skinSprites;
        [Tooltip("Sprite sets one of which is drawn at random")]
        public SkinSprites[] multipleSkinSprites;
        [SerializeField] private bool openedByDefault;

        public SkinSprites SkinSprites { get { return skinSprites; } }

        /// <summary>From the saved flag, else the Inspector default.</summary>
        public bool Opened
        {
            // Any saved value other than 1 reads as closed.
            get { return PlayerPrefs.GetInt("SkinOpened_" + name, openedByDefault ? 1 : 0) == 1; }
            set { PlayerPrefs.SetInt("SkinOpened_" + name, value ? 1 : 0); }
        }

        /// <summary>
        /// Falls back to the main set when no alternatives are given.
        /// </summary>
        public SkinSprites RandomMultipleSkinSprite()
        {
            if (multipleSkinSprites == null || multipleSkinSprites.Length == 0)
            {
                return skinSprites;
            }
            // With int bounds the maximum is excluded: with 3 sets, the index is 0, 1 or 2.
            return multipleSkinSprites[UnityEngine.Random.Range(0, multipleSkinSprites.Length)];
        }
    }
}
