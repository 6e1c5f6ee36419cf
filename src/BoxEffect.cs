/*
 * Plays a one-shot box effect in one of two modes, chosen by isShader. In animator mode it sets
 * sprite, tint and speed once, and each PlayEffect replays the "RewindEffect" state. In shader
 * mode the object gets its own material. Each PlayEffect then resets the counters and runs Fill,
 * which widens "_Radius" step by step, followed by Clear, which shrinks "_LightLength" to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxEffect : MonoBehaviour
{
    [SerializeField]
    private bool isShader;

    #region Animator
    [Space(15)]
    [Header("Animator Part")]
    [SerializeField] private Animator animator;
    [SerializeField] private float animSpeed;
    [SerializeField] private Sprite animSprite;
    #endregion

    #region Shader
    [Space(15)]
    [Header("Shader Part")]
    [SerializeField] private float showSpeed;
    [SerializeField] private float hideSpeed;
    [SerializeField] private Shader shader;
    [SerializeField] private Color color;
    [SerializeField] private Sprite shaderSprite;
    #endregion

    #region Component
    [Space(15)]
    [Header("Component Part")]
    [SerializeField] private SpriteRenderer spriteRenderer;
    private Material material;
    #endregion


    private float showCount;
    private float hideCount;
    private float maxRadius = 0.71f;
    private float maxLength = 0.5f;

    private void InitComponent()
    {
        if(isShader)
        {
            // A new Material for each instance keeps property changes off other objects that use
            // the same shader; OnDestroy releases it.
            material = new Material(shader);
            gameObject.GetComponent<Renderer>().material = material;
            material.SetColor("_Color", color);
        }
    }

    private void InitVar()
    {
        if(!isShader)
        {
            spriteRenderer.color = color;
            spriteRenderer.sprite = animSprite;
            animator.speed = animSpeed;
        }
        else
        {
            // Resetting the counters here lets PlayEffect restart the sequence from radius 0 and
            // full light length.
            showCount = 0;
            hideCount = 0;
            material.SetFloat("_Radius", 0);
            material.SetFloat("_LightLength", maxLength);
            spriteRenderer.sprite = shaderSprite;
        }
    }

    private void Awake()
    {
        InitComponent();
        InitVar();
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        if(isShader)
        {
            Destroy(material);
        }
    }

    [ContextMenu("Play")]
    public void PlayEffect()
    {
        if(isShader)
        {
            InitVar();
            StartCoroutine(Fill());
        }
        else
        {
            animator.Play("RewindEffect",0,0);
        }
    }

    private IEnumerator Fill()
    {
        // The test uses the previous step's value, so the last radius written is the first one
        // past maxRadius: with showSpeed 0.2 it writes 0, 0.2, 0.4, 0.6 and 0.8, then stops.
        while((showCount-1)*showSpeed<=maxRadius)
        {
            material.SetFloat("_Radius", showCount*showSpeed);
            // Waits about one frame between steps, so the effect's length depends on frame count
            // rather than on fixed seconds.
            yield return new WaitForSeconds(Time.deltaTime);
            showCount++;
        }
        StartCoroutine(Clear());
    }
    
    private IEnumerator Clear()
    {
        while((hideCount-1)*hideSpeed<=maxLength)
        {
            // Clamps at zero: with hideSpeed 0.2 it writes 0.5, 0.3, 0.1 and then 0, and stops.
            if(hideCount*hideSpeed<=maxLength)
            {
                material.SetFloat("_LightLength", maxLength - hideCount * hideSpeed);
            }
            else
            {
                material.SetFloat("_LightLength", 0);
            }
            yield return new WaitForSeconds(Time.deltaTime);
            hideCount++;
        }
    }
}
