/*
 * Defines the serialized settings of an enemy type: a ScriptableObject asset, created from the
 * Data/Enemy Data menu, holding stats, visuals, sound lists and two nested blocks that pick and
 * tune the spawn and death animations. The nested classes are plain serializable data whose field
 * initialisers give the inspector defaults.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace graphtest
{
    [Serializable]
    public class EnemyDeathSettings
    {
        public enum DeathType { ScaleToZero, FallAndScale, FallAndSink, JustSink }
        
        public DeathType deathType;
        /// <summary>
        /// Total length in seconds; FallAndScale halves it around a fixed pause, and FallAndSink
        /// splits it 30/70.
        /// </summary>
        public float deathDuration = 0.5f;
        public float fallAngle = 90f;
        public GameObject deathParticlePrefab;
        public bool playParticleOnStart = false;
        public bool playParticleOnEnd = true;
    }

    [Serializable]
    public class EnemyAppearanceSettings
    {
        public enum AppearanceType { FallFromHeight, ScaleFromZero, SlideFromSide }
        
        public AppearanceType appearanceType;
        /// <summary>
        /// Units above the start position that a FallFromHeight spawn drops from.
        /// </summary>
        public float fallHeight = 5f;
        public float fallDuration = 0.3f;
        public float bounceHeight = 0.3f;
        public float bounceDuration = 0.2f;
        /// <summary>
        /// Peak scale reached during the first 70% of scaleDuration before settling back to 1.
        /// </summary>
        public float overshootScale = 1.2f;
        public float scaleDuration = 0.4f;
        public float slideDuration = 0.5f;
        public GameObject spawnParticlePrefab;
        public bool playParticleOnStart = true;
        public bool playParticleOnEnd = false;
    }

    [CreateAssetMenu(menuName = "Data/Enemy Data")]
    public class EnemyData : ScriptableObject
    {
        public int Power;
        public int Health;

        public bool isHunter;
        public int MovementSpeed;
        public Sprite Image;
        public GameObject Figure;
        public Color enemyColor;
        
        [Header("Анимации")]
        public EnemyAppearanceSettings appearanceSettings;
        public EnemyDeathSettings deathSettings;

        public List<AudioClip> DeathSounds;
        public List<AudioClip> SpawnSounds;
        public List<AudioClip> Steps;

        public DamageType DamageType;
        public AbilityType AbilityType;
    }
}
