/*
 * Plays a one-shot explosion sprite: a coroutine started in Start scales the object from 0 to 2
 * while fading its SpriteRenderer alpha, then leaves it fully transparent and sets ImDone.
 */
using System.Collections;
using UnityEngine;

public class ExplScript : MonoBehaviour
{
    /// <summary>
    /// Set only at the end of Grow, once the sprite is invisible; nothing here destroys the object.
    /// </summary>
    public bool ImDone;


    private IEnumerator Grow()
    {
        SpriteRenderer SRend = this.GetComponent<SpriteRenderer>();
        Color Col = SRend.color;


        Vector3 StartScale = new Vector3(0f, 0f, 0f);
        Vector3 EndScale = new Vector3(2f, 2f, 2f);
        float FadeStart =    0.5f;
        float FadeTime  =    0.3f;
        float GrowTime  =    0.9f;
        // Growth ends at 0.9 s and the fade runs from 0.5 to 0.8 s, so the loop lasts 0.9 s.
        float TMax = Mathf.Max(GrowTime, FadeStart + FadeTime);


        float LerpGrow = 0f;
        float LerpFade = 0f;

        this.gameObject.transform.localScale = StartScale;

           for (float t = 0f; t < TMax; t += Time.deltaTime)
           {    
                LerpGrow = t / GrowTime;

                if (LerpGrow <= 1)
                {
                    this.gameObject.transform.localScale = Vector3.Lerp(StartScale, EndScale, LerpGrow);
                }

                // Example: at t = 0.65 this is (0.65 - 0.5) / 0.3 = 0.5, so alpha becomes 0.5.
                LerpFade = (t - FadeStart)  / FadeTime;

                if (LerpFade >= 0 && LerpFade <= 1)
                {
                    Col.a = 1f - LerpFade;
                    SRend.color = Col;
                }
                yield return null;
           }

        Col.a = 0f;
        SRend.color = Col;
        ImDone = true;
    }
    

    // Use this for initialization
    void Start()
    {
        StartCoroutine(Grow());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
