/*
 * Makes a box solid some time after the player leaves its trigger: it counts delayTimer down, then
 * enables the solid collider and plays the "DestroyBox" animator state. Entering or staying in the
 * trigger stops the countdown. delayTimer is only reset in Awake, so a later exit resumes from the
 * time left instead of starting over.
 */
using System.Collections;
using UnityEngine;

public class BirthBox : Box
{
    [Header("方块配置")]
    [SerializeField] private float delayTime;

    [Header("方块组件")]
    [SerializeField] public Animator animator;

    public bool isStarted;
    public float delayTimer;

    protected override void Awake()
    {
        base.Awake();
        InitVar();
    }

    private void InitVar()
    {
        delayTimer = delayTime;
        isStarted = false;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isStarted = true;
            StartCoroutine(DelayShow());
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            StopAllCoroutines();
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            StopAllCoroutines();
        }
    }

    IEnumerator DelayShow()
    {
        // Subtracts one frame's time at the end of each frame, and stops once delayTimer drops
        // below zero.
        while (delayTimer >= 0)
        {
            if (!isStarted) { yield break; }
            yield return new WaitForEndOfFrame();
            delayTimer -= Time.deltaTime;
        }
        collider2D.enabled = true;
        animator.Play("DestroyBox");
    }
}
