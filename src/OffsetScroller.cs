/*
 * Scrolls the shared material's main texture vertically over time while keeping its horizontal
 * offset, and restores the offset it read at start when the component is disabled.
 */
using UnityEngine;

public class OffsetScroller : MonoBehaviour
{
    private Vector2 savedOffset;
    public float scrollSpeed;

    void Start()
    {
            savedOffset = GetComponent<Renderer>().sharedMaterial.GetTextureOffset ("_MainTex");
    }


    void Update()
    {

            // Repeat wraps the value into [0, 1); for example, a time of 2.5 with a scrollSpeed of
            // 0.6 gives 1.5, which becomes 0.5.
            float y = Mathf.Repeat (Time.time * scrollSpeed, 1);
            Vector2 offset = new Vector2 (savedOffset.x, y);
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset ("_MainTex", offset);
        }
    
    void OnDisable()
    {
        GetComponent<Renderer> ().sharedMaterial.SetTextureOffset ("_MainTex", savedOffset);
    }
}
