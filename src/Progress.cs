/*
 * Drives the _Cutoff value of an Image's material from a 0..1 progress value, remapped into the
 * range ProgressMin..ProgressMax.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Image))]
public class Progress : MonoBehaviour {

    [Range(0.0f, 1.0f)]
    public float Value;
    [Range(0.0f, 1.0f)]
    public float ProgressMin;
    [Range(0.0f, 1.0f)]
    public float ProgressMax = 1.0f;

    Image image;

    public void SetProgress(float progress)
    {
        Value = Mathf.Clamp(progress, 0.0f, 1.0f);
        // Example: ProgressMin 0.2, ProgressMax 0.8 and progress 0.25 give 0.2 + 0.25 * 0.6 =
        // 0.35.
        float progressValue = ProgressMin + (Value * (ProgressMax - ProgressMin));

        image = GetComponent<Image>();
        image.material.SetFloat("_Cutoff", progressValue);
    }
	
	// Use this for initialization
	void Start () {
        image = GetComponent<Image>();
        // Works on a copy of the material, so _Cutoff changes affect only this Image.
        Material material = Instantiate(image.material);
        image.material = material;
        SetProgress(Value);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
