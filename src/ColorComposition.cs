/*
 * Whenever it is enabled, including in edit mode, it recolors shared materials from two gradients.
 * Each listed renderer gets an evenly spaced sample of the flat and line gradients. The monster
 * material gets a fixed fill color and the line gradient's start, every object material gets two
 * fixed colors, and the main camera background gets the line gradient's end. Awake stores the
 * instance in a static field.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ColorComposition : MonoBehaviour {

    public List<Renderer> renderers = new List<Renderer>();
    public Color objectColor, objectLineColor;
    public Material monsterMaterial;
    public Color monsterColor;
    public Gradient flatGradient = new Gradient(), lineGradient = new Gradient();
    public List<Material> objectMaterials = new List<Material>();
    
    private GradientColorKey[] colorKey;
    private GradientAlphaKey[] alphaKey;

	// Use this for initialization
	void Start () {

	}

    public static ColorComposition instance;
    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        if (renderers == null || renderers.Count == 0)
            return;

        // Samples run from 0 up to (n-1)/n and never reach 1, so with 4 renderers they are 0,
        // 0.25, 0.5 and 0.75.
        float evalValue = 1f / renderers.Count;

        for (int i = 0; i < renderers.Count; i++)
        {
            renderers[i].sharedMaterial.SetColor("_Color", flatGradient.Evaluate(i * evalValue));
            renderers[i].sharedMaterial.SetColor("_LineColor", lineGradient.Evaluate(i * evalValue));
        }

        monsterMaterial.SetColor("_Color", monsterColor);
        monsterMaterial.SetColor("_LineColor", lineGradient.Evaluate(0));
        
        foreach(Material m in objectMaterials)
        {
            m.SetColor("_Color", objectColor);
            m.SetColor("_LineColor", objectLineColor);
        }

        Camera.main.backgroundColor = lineGradient.Evaluate(1);
    }

    // Update is called once per frame
    void Update () {

    }
}
