/*
 * Blends scene materials, shader textures and ambient light between stages chosen by a numeric
 * factor. A single instance registers as the global one. Its Awake indexes each configured
 * material by its asset, swaps the stage materials for copies, and builds one scene material per
 * set showing the starting stage. TryApplyTransition moves renderers onto those scene materials by
 * matching their shared material. When UpdateTransition picks a different stage, a coroutine fades
 * every scene material, texture blend value and the ambient color from the old stage to the new
 * one over vTransitionDelay seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// MaterialTransitionManager
/// </summary>
public class MaterialTransitionManager : MonoBehaviour
{
    [Serializable]
    public class MaterialTransitionSet
    {
        /// <summary>
        /// One material per stage, indexed by stage; all must share one shader, since Material.Lerp
        /// blends between them.
        /// </summary>
        public Material[] vLerpMaterials;

        #region property
        /// <summary>
        /// The material renderers are switched to; it is rewritten in place during a fade.
        /// </summary>
        public Material aSceneMaterial { get; internal set; }
        public bool aIsUpdating { get; internal set; }
        #endregion
    }

    [Serializable]
    public class TextureTransitionSet
    {
        /// <summary>
        /// Both the lookup key for renderers and the template for the scene material.
        /// </summary>
        public Material vTransitionMaterial;
        public Texture[] vLerpTextures;
        public string vShaderSrcTextureProperty = "_sky0";
        public string vShaderDstTextureProperty = "_sky1";
        public string vShaderLerpProperty = "_blendPow1";
        /// <summary>
        /// Range for the shader's blend value, swept from min to max over a fade, 0 to 1 by
        /// default.
        /// </summary>
        public float vShaderLerpMin;
        public float vShaderLerpMax = 1f;
        public Material aSceneMaterial;
    }

    public float vTransitionFactor;
    /// <summary>
    /// Stage boundaries. The array length sets the number of stages, and each stage-indexed array
    /// (lerp materials, textures, ambient colors) needs one entry per stage.
    /// </summary>
    public float[] vTransitionThresholds = new float[] { 60f, 120f, 180f };
    /// <summary>
    /// Fade length in seconds; it must be above zero because it divides the elapsed time.
    /// </summary>
    public float vTransitionDelay = 5f;
    public MaterialTransitionSet[] vMaterialTransitionSets;
    public TextureTransitionSet[] vTextureTransitionSets;
    public Color[] vAmbientColors = new Color[] { new Color(0.7f, 0.7f, 0.7f), new Color(0.7f, 0.64f, 0.69f), new Color(0.66f, 0.65f, 0.8f) };

    private static MaterialTransitionManager sMain;

    /// <summary>
    /// Keyed by the original asset materials from before Awake swaps in copies, so a renderer's
    /// sharedMaterial can find its set.
    /// </summary>
    private Dictionary<Material, MaterialTransitionSet> mMaterialTransitionSetDictionary;
    private Dictionary<Material, TextureTransitionSet> mTextureTransitionSetDictionary;
    private int mTransitionCount = 0;
    private int mLastTransitionIdx = 0;

    #region property
    public static MaterialTransitionManager main { get { return sMain; } }
    #endregion

    void Awake()
    {
        if (sMain == null)
        {
            sMain = this;
            // Kept across scene loads only while playing and at the hierarchy root, since
            // DontDestroyOnLoad applies to root objects.
            if (Application.isPlaying && transform.parent == null) DontDestroyOnLoad(gameObject);
        }
        else if (sMain != this)
        {
            // A later instance removes itself and skips setup, leaving the first one in charge.
            DestroyObject(gameObject);
            return;
        }

        mMaterialTransitionSetDictionary = new Dictionary<Material, MaterialTransitionSet>();
        mTextureTransitionSetDictionary = new Dictionary<Material, TextureTransitionSet>();

        mTransitionCount = vTransitionThresholds.Length;
        mLastTransitionIdx = _GetTransitionIdx(vTransitionFactor);

        for (int i = 0; i < vMaterialTransitionSets.Length; ++i)
        {
            var materialTransitionSet = vMaterialTransitionSets[i];
            if (materialTransitionSet.vLerpMaterials.Length != mTransitionCount) Logger.LogError("vMaterialTransitionSets[" + i + "].vLerpMaterials.Length mismatch - " + this);
            for (int transitionIdx = 0; transitionIdx < mTransitionCount; ++transitionIdx)
            {
                if (materialTransitionSet.vLerpMaterials[transitionIdx] == null) Logger.LogError("vMaterialTransitionSets[" + i + "].vLerpMaterials[" + transitionIdx + "] is empty - " + this);
                if (transitionIdx > 0 && materialTransitionSet.vLerpMaterials[transitionIdx].shader != materialTransitionSet.vLerpMaterials[0].shader) Logger.LogError("vMaterialTransitionSets[" + i + "].vLerpMaterials[" + transitionIdx + "] shader mismatch - " + this);
                if (mMaterialTransitionSetDictionary.ContainsKey(materialTransitionSet.vLerpMaterials[transitionIdx])) Logger.LogError("vMaterialTransitionSets[" + i + "].vLerpMaterials[" + transitionIdx + "] shares existing one - " + this);
                // The set is registered under the inspector material before the array entry is
                // replaced by a copy, so fades read copies rather than the project assets.
                mMaterialTransitionSetDictionary.Add(materialTransitionSet.vLerpMaterials[transitionIdx], materialTransitionSet);

                materialTransitionSet.vLerpMaterials[transitionIdx] = new Material(materialTransitionSet.vLerpMaterials[transitionIdx]);
            }

            // Starts as a copy of the current stage so renderers show that stage before any fade.
            materialTransitionSet.aSceneMaterial = new Material(materialTransitionSet.vLerpMaterials[mLastTransitionIdx]);
            materialTransitionSet.aSceneMaterial.name += " (MaterialTransition)";
        }

        for (int i = 0; i < vTextureTransitionSets.Length; ++i)
        {
            var textureTransitionSet = vTextureTransitionSets[i];
            if (textureTransitionSet.vLerpTextures.Length != mTransitionCount) Logger.LogError("vTextureTransitionSets[" + i + "].vLerpTextures.Length mismatch - " + this);

            if (textureTransitionSet.vTransitionMaterial == null) Logger.LogError("vTextureTransitionSets[" + i + "].vTransitionMaterial is empty - " + this);
            if (string.IsNullOrEmpty(textureTransitionSet.vShaderSrcTextureProperty)) Logger.LogError("vTextureTransitionSets[" + i + "].vShaderSrcTextureProperty is empty - " + this);
            if (string.IsNullOrEmpty(textureTransitionSet.vShaderDstTextureProperty)) Logger.LogError("vTextureTransitionSets[" + i + "].vShaderDstTextureProperty is empty - " + this);
            if (string.IsNullOrEmpty(textureTransitionSet.vShaderLerpProperty)) Logger.LogError("vTextureTransitionSets[" + i + "].vShaderLerpProperty is empty - " + this);

            for (int transitionIdx = 0; transitionIdx < mTransitionCount; ++transitionIdx)
            {
                if (textureTransitionSet.vLerpTextures[transitionIdx] == null) Logger.LogError("vTextureTransitionSets[" + i + "].vLerpTextures[" + transitionIdx + "] is empty - " + this);
            }
            // Texture-set keys must be unique and must not clash with material-set keys, because
            // TryApplyTransition tries material sets first.
            if (mTextureTransitionSetDictionary.ContainsKey(textureTransitionSet.vTransitionMaterial)) Logger.LogError("vTextureTransitionSets[" + i + "].vTransitionMaterial shares existing one - " + this);
            if (mMaterialTransitionSetDictionary.ContainsKey(textureTransitionSet.vTransitionMaterial)) Logger.LogError("vTextureTransitionSets[" + i + "].vTransitionMaterial shares vMaterialTransitionSets[] one - " + this);
            mTextureTransitionSetDictionary.Add(textureTransitionSet.vTransitionMaterial, textureTransitionSet);

            textureTransitionSet.aSceneMaterial = new Material(textureTransitionSet.vTransitionMaterial);
            textureTransitionSet.aSceneMaterial.name += " (TextureTransition)";

            // HACK : force to change first lerp texture for reduce lerp time
            textureTransitionSet.aSceneMaterial.SetTexture(textureTransitionSet.vShaderSrcTextureProperty, textureTransitionSet.vLerpTextures[mLastTransitionIdx]);
            // Source and destination both hold the current stage's texture, so the blend value of
            // 0 shows that stage whatever the shader mixes.
            textureTransitionSet.aSceneMaterial.SetTexture(textureTransitionSet.vShaderDstTextureProperty, textureTransitionSet.vLerpTextures[mLastTransitionIdx]);
            textureTransitionSet.aSceneMaterial.SetFloat(textureTransitionSet.vShaderLerpProperty, 0f);
        }

        // Ambient light starts at the current stage's color, so vAmbientColors needs an entry for
        // every stage.
        RenderSettings.ambientLight = vAmbientColors[mLastTransitionIdx];
    }

    void OnDestroy()
    {
        // Only the registered instance clears the global slot, so destroying a rejected duplicate
        // leaves it intact.
        if (sMain == this) sMain = null;
    }

    public void UpdateTransition(float pTransitionFactor)
    {
        var transitionIdx = _GetTransitionIdx(pTransitionFactor);
        if (mLastTransitionIdx == transitionIdx) return;
        StartCoroutine(_UpdateTransition(mLastTransitionIdx, transitionIdx));
        // The new stage is recorded at once, so the next call compares against the target rather
        // than the stage being faded from.
        mLastTransitionIdx = transitionIdx;
    }

    public MaterialTransitionSet FindMaterialTransitionSet(Material pFindMaterial)
    {
        MaterialTransitionSet foundMaterialTransitionSet;
        if (mMaterialTransitionSetDictionary.TryGetValue(pFindMaterial, out foundMaterialTransitionSet)) return foundMaterialTransitionSet;

        return null;
    }

    public void TryApplyTransition(Renderer pFindingRenderer)
    {
        // Looks up the asset material rather than an instance, matching the dictionary keys.
        var findingMaterial = pFindingRenderer.sharedMaterial;
        if (findingMaterial == null)
        {
            Logger.LogWarning("TryApplyTransition : FindingMaterial was null : " + this);
            return;
        }

        MaterialTransitionSet foundMaterialTransitionSet;
        // Material sets are tried before texture sets; a material in neither is left alone.
        if (mMaterialTransitionSetDictionary.TryGetValue(findingMaterial, out foundMaterialTransitionSet))
        {
            pFindingRenderer.material = foundMaterialTransitionSet.aSceneMaterial;
            return;
        }

        TextureTransitionSet foundTextureTransitionSet;
        if (mTextureTransitionSetDictionary.TryGetValue(findingMaterial, out foundTextureTransitionSet))
        {
            pFindingRenderer.material = foundTextureTransitionSet.aSceneMaterial;
            return;
        }
    }

    int _GetTransitionIdx(float pTransitionFactor)
    {
        // Only the first count − 1 thresholds are compared: with 60, 120, 180, a factor of 50
        // gives stage 0, 119 gives 1, and 150 or 500 gives 2.
        for (int i = 0; i < mTransitionCount - 1; ++i)
        {
            if (pTransitionFactor < vTransitionThresholds[i]) return i;
        }
        return mTransitionCount - 1;
    }

    IEnumerator _UpdateTransition(int pLastTransitionIdx, int pNewTransitionIdx)
    {
        for (int i = 0; i < vMaterialTransitionSets.Length; ++i) vMaterialTransitionSets[i].aIsUpdating = true;

        for (int i = 0; i < vTextureTransitionSets.Length; ++i)
        {
            var textureTransitionSet = vTextureTransitionSets[i];
            // Textures are fixed to the old and new stage once; only the blend value changes per
            // frame.
            textureTransitionSet.aSceneMaterial.SetTexture(textureTransitionSet.vShaderSrcTextureProperty, textureTransitionSet.vLerpTextures[pLastTransitionIdx]);
            textureTransitionSet.aSceneMaterial.SetTexture(textureTransitionSet.vShaderDstTextureProperty, textureTransitionSet.vLerpTextures[pNewTransitionIdx]);
        }

        // The timer advances only on frames with nonzero deltaTime, so the fade holds while time
        // is stopped.
        var lTransitionTimer = 0f;
        do
        {
            while (Time.deltaTime == 0f) yield return null;
            lTransitionTimer += Time.deltaTime;
            // Clamping makes the final step land exactly on 1: with a 5 s delay the factor is 0.5
            // after 2.5 s, and the last frame ends at 5 / 5 = 1.
            if (lTransitionTimer > vTransitionDelay) lTransitionTimer = vTransitionDelay;
            var lLerpFactor = lTransitionTimer / vTransitionDelay;
            for (int i = 0; i < vMaterialTransitionSets.Length; ++i)
            {
                // Overwrites the scene material with a blend of the two stage copies, which stay
                // unchanged.
                vMaterialTransitionSets[i].aSceneMaterial.Lerp(vMaterialTransitionSets[i].vLerpMaterials[pLastTransitionIdx], vMaterialTransitionSets[i].vLerpMaterials[pNewTransitionIdx], lLerpFactor);
            }
            for (int i = 0; i < vTextureTransitionSets.Length; ++i)
            {
                var textureTransitionSet = vTextureTransitionSets[i];
                var shaderLerpValue = Mathf.Lerp(textureTransitionSet.vShaderLerpMin, textureTransitionSet.vShaderLerpMax, lLerpFactor);
                textureTransitionSet.aSceneMaterial.SetFloat(textureTransitionSet.vShaderLerpProperty, shaderLerpValue);
            }

            RenderSettings.ambientLight = Color.Lerp(vAmbientColors[pLastTransitionIdx], vAmbientColors[pNewTransitionIdx], lLerpFactor);

            yield return null;
        } while (lTransitionTimer < vTransitionDelay);

        for (int i = 0; i < vMaterialTransitionSets.Length; ++i) vMaterialTransitionSets[i].aIsUpdating = false;
    }
}
