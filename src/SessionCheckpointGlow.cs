/*
 * Animates one glow ring. While isReady holds and the parent face is up, the ring rotates and
 * pulses its alpha and scale along glowCurve. While the face is down it sleeps and polls. Once
 * isReady is cleared, it fades alpha and scale to zero.
 */
using System.Collections;
using UnityEngine;

public class SessionCheckpointGlow : MonoBehaviour
{
    private MeshRenderer glowMeshRenderer;
    public AnimationCurve glowCurve;
    private FaceFader parentFaceFader;
    private WaitForSeconds faceFaderSleep;
    public bool isReady = true;
    public float pulseDuration = 2.0f;
    public float minScale = 0.5f;
    public float maxScale = 1.0f;
    public float rotationRate = 1.0f;

    private void Awake()
    {
        glowMeshRenderer = GetComponent<MeshRenderer>();
        parentFaceFader = DIGUtil.GetParentFaceFader(transform);
        // Created once and reused for every face-down wait.
        faceFaderSleep = new WaitForSeconds(Constants.FIREBREAK_GLOW_FACE_SLEEP);
    }

    // Start is called before the first frame update
    private void Start()
    {
        RestartGlow();
    }

    public void RestartGlow()
    {
        // Stopping first keeps a restart from running two GlowUpdate coroutines at once.
        StopAllCoroutines();
        if (isReady)
        {
            StartCoroutine(GlowUpdate());
        }
    }

    public IEnumerator GlowUpdate()
    {
        Color glowColor = glowMeshRenderer.material.color;
        // A random rate offset, start angle and start delay keep neighbouring rings out of sync.
        float rate = rotationRate + Random.Range(-0.1f, 0.1f);
        glowMeshRenderer.transform.Rotate(0, 360 * Random.value, 0);

        // Peak alpha, used to normalise scale. With minScale 0.5, maxScale 1, a peak of 0.8 and a
        // current alpha of 0.4, the scale is 0.5 + 0.5 × 0.5 = 0.75.
        float maxAlpha = glowCurve.Evaluate(1);

        yield return new WaitForSeconds(0.5f * Random.value);

        float timer = 0.0f;

        while (isReady)
        {
            // With no parent FaceFader the ring never pulses and only polls at the sleep interval.
            if (parentFaceFader != null && parentFaceFader.IsFaceUp)
            {
                timer += Time.deltaTime;

                if (timer > pulseDuration)
                {
                    // Wraps the timer so the pulse loops. For example, with a 2-second duration a
                    // timer of 2.05 becomes 0.05.
                    timer -= pulseDuration;
                }

                float step = timer / pulseDuration;

                glowColor.a = glowCurve.Evaluate(step);
                glowMeshRenderer.material.color = glowColor;
                glowMeshRenderer.transform.Rotate(0, rate, 0);
                glowMeshRenderer.transform.localScale = (minScale + (maxScale - minScale) * (glowColor.a / maxAlpha)) * Vector3.one;

                yield return null;
            }
            else
            {
                yield return faceFaderSleep;
            }
        }

        // The fade starts from the current scale and alpha.
        float meshScale = glowMeshRenderer.transform.localScale.x;
        float glowRange = glowColor.a;

        while (glowColor.a > 0)
        {
            glowColor.a -= Constants.FIREBREAK_GLOW_DEACTIVATION_RATE;
            glowMeshRenderer.material.color = glowColor;
            glowMeshRenderer.transform.Rotate(0, rate, 0);
            // Scale shrinks in step with alpha, so halving alpha halves the size. If alpha is
            // already 0, this loop is skipped.
            glowMeshRenderer.transform.localScale = (glowColor.a / glowRange) * meshScale * Vector3.one;

            yield return null;
        }

        // The last decrement can overshoot below zero, so alpha and scale are pinned to exactly
        // zero.
        glowColor.a = 0;
        glowMeshRenderer.material.color = glowColor;
        glowMeshRenderer.transform.localScale = Vector3.zero;
    }
}
