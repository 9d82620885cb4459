/*
 * Drives scene lighting from a sampled animation. The animation states are frozen at speed 0, and
 * their normalized time is set by hand each frame from a progression that loops once per cycle
 * length. LateUpdate copies fog, ambient and shader values from this component's fields into
 * RenderSettings and into the materials that expose each named shader property. Only one instance
 * lives at a time: a new one takes over the previous one's progress when day-night is active,
 * destroys the old one and persists across loads. Material lists are rebuilt from searchObjects on
 * the first LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class DayNightCycle : MonoBehaviour 
{
    public AnimationClip defaultLightingAnimation;
    public GameObject[] searchObjects;
    /// <summary>
    /// Scratch lists reused by RefreshMatrials. They are cleared on each call and copied out with
    /// ToArray, so the stored arrays never share them.
    /// </summary>
    private List<Renderer> newRenderers = new List<Renderer>(10);
    private List<Material> newMaterials = new List<Material>(10);

    /// <summary>
    /// Carried over from a previous instance along with the start time; this class does not
    /// otherwise read it.
    /// </summary>
    [HideInInspector]
    public int startSelected = 0;

    /// <summary>
    /// Point in the 0..1 animation range where the cycle begins; the running progression is added
    /// to it.
    /// </summary>
    [HideInInspector]
    public float normalisedStartTime = 0;


    public float clycleLength
    {
        get { return internalCycleLength; }
        set 
        {
            if (dayNightLengthScale > 0)
            {
                dayNightLengthScale = 1;//temporarily set it to one so we can access the animation.length
            }
            internalCycleLength = value;
            // The scale is the fraction of the cycle advanced per second, e.g. a length of 120
            // gives 1/120, so one full loop takes 120 seconds of smoothed frame time.
            dayNightLengthScale = 1f / internalCycleLength;
        }
    }

    /// <summary>
    /// False on levels 0 and 1. There the time of day never advances and nothing is inherited from
    /// a previous instance.
    /// </summary>
    private bool dayNightActivated = true;

    [SerializeField][HideInInspector]
    private float dayNightLengthScale = 1;
    [HideInInspector]
    [SerializeField]
    private float internalCycleLength;

    public Color fogColor = Color.white;
    public float fogDistanceStart;
    public float fogDistanceEnd = 300;
    [HideInInspector]
    public string ambientName = "Ambient Light";
    [HideInInspector]
    public string ambientVariableName = "_AmbientColour";
    [HideInInspector]
    public Renderer[] ambientRenderers;
    [HideInInspector]
    public Material[] ambientMaterials;
    [HideInInspector]
    public Color ambientLightColor = Color.white;

    [HideInInspector]
    public string colour1Name = "Colour 1";
    [HideInInspector]
    public string colour1VariableName = "_GradeColour";
    [HideInInspector]
    public Renderer[] colour1Renderers;
    [HideInInspector]
    public Material[] colour1Materials;
    [HideInInspector]
    public Color colour1 = Color.white;

    [HideInInspector]
    public string float1Name = "Float 1";
    [HideInInspector]
    public string float1VariableName = "_LightTime";
    [HideInInspector]
    public float float1;
    [HideInInspector]
    public Renderer[] float1Renderers;
    [HideInInspector]
    public Material[] float1Materials;


    [HideInInspector]
    public string colour2Name = "Colour 2";
    [HideInInspector]
    public string colour2VariableName = string.Empty;
    [HideInInspector]
    public Renderer[] colour2Renderers;
    [HideInInspector]
    public Material[] colour2Materials;
    
    [HideInInspector]
    public Color colour2 = Color.white;

    [HideInInspector]
    public string float2Name = "Float 2";
    [HideInInspector]
    public string float2VariableName = string.Empty;
    [HideInInspector]
    public float float2;
    [HideInInspector]
    public Renderer[] float2Renderers;
    [HideInInspector]
    public Material[] float2Materials;

    [HideInInspector]
    public string colour3Name = "Colour 3";
    [HideInInspector]
    public string colour3VariableName = string.Empty;
    [HideInInspector]
    public Renderer[] colour3Renderers;
    [HideInInspector]
    public Material[] colour3Materials;
    [HideInInspector]
    public Color colour3 = Color.white;

    [HideInInspector]
    public string colour4Name = "Colour 4";
    [HideInInspector]
    public string colour4VariableName = string.Empty;
    [HideInInspector]
    public Renderer[] colour4Renderers;
    [HideInInspector]
    public Material[] colour4Materials;
    [HideInInspector]
    public Color colour4 = Color.white;

    private bool firstUpdate = true;
    private float progression = 0;

    /// <summary>
    /// The most recent instance; each Awake replaces and destroys it.
    /// </summary>
    static DayNightCycle dayNightCycleInstance;

    private void Awake()
    {
        dayNightActivated = Application.loadedLevel >= 2;
        progression = 0;
        // The old instance's timing is copied before it is destroyed, so the cycle carries on
        // across a level load. The length goes through the setter, which recomputes the scale.
        if (dayNightCycleInstance != null)
        {
            if (dayNightActivated)
            {
                progression = dayNightCycleInstance.progression;
                normalisedStartTime = dayNightCycleInstance.normalisedStartTime;
                startSelected = dayNightCycleInstance.startSelected;
                clycleLength = dayNightCycleInstance.clycleLength;
            }
            Destroy(dayNightCycleInstance.gameObject);
        }
        dayNightCycleInstance = this;
        DontDestroyOnLoad(gameObject);
        // Enumerating the Animation component yields one state per clip; this list is what
        // SetStateTime drives.
        foreach (AnimationState state in animation)
        {
            animationStates.Add(state);
        }
    }

    private void Start()
    {
        for (int i = 0; i < animationStates.Count; i++)
        {

            AnimationState animationState = animationStates[i];
            animationState.normalizedTime = normalisedStartTime;
            // Speed 0 stops the animation from playing on its own, so the normalizedTime set in
            // SetStateTime is the only thing that moves it.
            animationState.speed = 0;
        }
        animation.Play(defaultLightingAnimation.name);
        SetStateTime();
        // Sample applies the frozen pose immediately rather than waiting for the animation update.
        animation.Sample();
        firstUpdate = true;
    }

    List<AnimationState> animationStates = new List<AnimationState>(5);

    private void SetStateTime()
    {
        if (dayNightActivated)
        {
            // The modulo keeps progression within 0..1, so small steps are not lost in a long
            // session; the start time is added and wrapped on the next line. E.g. start 0.8 with
            // progression 0.5 gives 0.3.
            progression = (progression + Time.smoothDeltaTime * dayNightLengthScale) % 1f;
            float normalisedTime = (normalisedStartTime + progression) % 1f;
            for (int i = 0; i < animationStates.Count; i++)
            {
                animationStates[i].normalizedTime = normalisedTime;
            }
        }
    }

    /// <summary>
    /// Writes the current field values every frame. Because the targets are shared materials, every
    /// renderer using one of them changes too.
    /// </summary>
    private void SetMaterialVariables()
    {
        RenderSettings.fogColor = fogColor;
        RenderSettings.ambientLight = ambientLightColor;
        RenderSettings.fogStartDistance = fogDistanceStart;
        RenderSettings.fogEndDistance = fogDistanceEnd;

        SetColourOnMaterials(ambientLightColor, ambientMaterials, ambientVariableName);
        SetColourOnMaterials(colour1, colour1Materials, colour1VariableName);
        SetFloatOnMaterials(float1, float1Materials, float1VariableName);
        SetColourOnMaterials(colour2, colour2Materials, colour2VariableName);
        SetFloatOnMaterials(float2, float2Materials, float2VariableName);
        SetColourOnMaterials(colour3, colour3Materials, colour3VariableName);
        SetColourOnMaterials(colour4, colour4Materials, colour4VariableName);
    }


    public void LateUpdate()
    {
        if (animation == null)
        {
            return;
        }
        if (!animation.enabled)
        {
            return;
        }
        // The first LateUpdate also gathers the materials so that SetMaterialVariables has lists
        // to write to; in that frame it runs twice.
        if (firstUpdate)
        {
            firstUpdate = false;
            RefreshAllRenders();
            SetMaterialVariables();
        }
        // Outside play mode the current values are still applied, but the time of day does not
        // advance.
        if (Application.isPlaying)
        {
            SetStateTime();
        }
        SetMaterialVariables();
    }

    /// <summary>
    /// Null arrays and null entries are skipped, and materials without the property are left
    /// untouched.
    /// </summary>
    private void SetColourOnMaterials(Color colour, Material[] materials, string variableName)
    {
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                Material material = materials[i];
                if (material == null)
                {
                    continue;
                }
                if (material.HasProperty(variableName))
                {
                    material.SetColor(variableName, colour);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same rules as SetColourOnMaterials, for float properties.
    /// </summary>
    private void SetFloatOnMaterials(float value, Material[] materials, string variableName)
    {
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                Material material = materials[i];
                if (material == null)
                {
                    continue;
                }
                if (material.HasProperty(variableName))
                {
                    material.SetFloat(variableName, value);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds one property's lists from the given renderers. It keeps each shared material that
    /// has variableName once, along with each renderer holding such a material, and the results
    /// replace the arrays passed by ref.
    /// </summary>
    public void RefreshMatrials(Renderer[] sceneRenderes,ref Renderer[] renderers, ref Material[] materials, string variableName)
    {
        newRenderers.Clear();
        newMaterials.Clear();

        for (int iRenderers = 0; iRenderers < sceneRenderes.Length; iRenderers++)
        {
            Renderer searchRenderer = sceneRenderes[iRenderers];
            if (searchRenderer == null)
            {
                continue;
            }
            // Reads sharedMaterials rather than materials, so no per-renderer material copies are
            // created.
            for (int iMaterials = 0; iMaterials < searchRenderer.sharedMaterials.Length; iMaterials++)
            {
                Material searchMaterial = searchRenderer.sharedMaterials[iMaterials];
                if (searchMaterial == null)
                {
                    continue;
                }
                if (searchMaterial.HasProperty(variableName))
                {
                    // The Contains checks keep the arrays free of duplicates when many renderers
                    // share a material.
                    if (!newMaterials.Contains(searchMaterial))
                    {
                        newMaterials.Add(searchMaterial);
                    }
                    if (!newRenderers.Contains(searchRenderer))
                    {
                        newRenderers.Add(searchRenderer);
                    }
                }
            }
        }

        renderers = newRenderers.ToArray();
        materials = newMaterials.ToArray();
    }

    public void RefreshAllRenders()
    {
        List<Renderer> sceneRenderers = new List<Renderer>();
        // With no search objects nothing is rebuilt, and the existing arrays are kept.
        if (searchObjects == null)
        {
            return;
        }
        for (int iSearchObjects = 0; iSearchObjects < searchObjects.Length; iSearchObjects++)
        {
            GameObject searchObjectCurrent = searchObjects[iSearchObjects];
            if (searchObjectCurrent == null)
            {
                continue;
            }
            // The true argument includes inactive children, so objects switched on later are
            // already in the lists.
            sceneRenderers.AddRange(searchObjectCurrent.GetComponentsInChildren<Renderer>(true));
        }
        // One combined array is searched once per property, seven times in all.
        Renderer[] sceneRenderersArray = sceneRenderers.ToArray();
        
        RefreshMatrials(sceneRenderersArray, ref ambientRenderers, ref ambientMaterials, ambientVariableName);
        RefreshMatrials(sceneRenderersArray, ref colour1Renderers, ref colour1Materials, colour1VariableName);
        RefreshMatrials(sceneRenderersArray, ref float1Renderers, ref float1Materials, float1VariableName);
        RefreshMatrials(sceneRenderersArray, ref colour2Renderers, ref colour2Materials, colour2VariableName);
        RefreshMatrials(sceneRenderersArray, ref float2Renderers, ref float2Materials, float2VariableName);
        RefreshMatrials(sceneRenderersArray, ref colour3Renderers, ref colour3Materials, colour3VariableName);
        RefreshMatrials(sceneRenderersArray, ref colour4Renderers, ref colour4Materials, colour4VariableName);
    }

}
