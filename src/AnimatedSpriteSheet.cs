/*
 * Plays a grid sprite sheet on one material by stepping its texture offset. Start scales the
 * texture to one cell and starts a coroutine that advances the frame at framesPerSecond. When
 * useAltRow is set, Update swaps rowToAnimate and altRow after randomly chosen durations.
 */
using UnityEngine;
using System.Collections;

internal class AnimatedSpriteSheet : MonoBehaviour
{
    public int columns = 8;
    public int rows = 8;
    public int rowToAnimate = 0;
    public int altRow = 0;
    public int materialIndex = 0;
    public bool singleRow = true;
    public bool useAltRow = true;
    public float framesPerSecond = 10f;

    private int _currentRow = 0;
    private float _startTime = 0f;
    /// <summary>
    /// Seconds before the first swap; afterwards it is re-rolled with the int Random.Range(2, 6),
    /// giving 2 to 5.
    /// </summary>
    private int _clipDuration = 3;
    private int index = 0;

    void Start()
    {
        _startTime = Time.time;
        _currentRow = rowToAnimate;

        StartCoroutine(updateTiling());

        // set tile size
        Vector2 size = new Vector2(1f / columns, 1f / rows);
        renderer.materials[materialIndex].SetTextureScale("_MainTex", size);
    }

    void Update()
    {
        var _time = Time.time - _startTime;

        // Swaps the two rows through _currentRow and restarts the clip timer.
        if (useAltRow && _time > _clipDuration)
        {
            _currentRow = rowToAnimate;
            rowToAnimate = altRow;
            altRow = _currentRow;
            _startTime = Time.time;
            _clipDuration = UnityEngine.Random.Range(2, 6);
        }
    }

    IEnumerator updateTiling()
    {
        while (true)
        {
            // Both single-row branches cycle index across one row's columns, reading rowToAnimate
            // each frame so a swap takes effect at once.
            if (singleRow && !useAltRow)
            {
                index++;

                if (index >= columns)
                {
                    index = 0;
                }

                // With 8 columns and 8 rows, index 3 and rowToAnimate 2 give x = 0.375 - 0 and y =
                // (16 / 8) / 8 = 0.25.
                Vector2 offset = new Vector2((float)index / columns - index / columns, (float)(rows * rowToAnimate / columns) / rows);
                renderer.materials[materialIndex].SetTextureOffset("_MainTex", offset);

                yield return new WaitForSeconds(1f / framesPerSecond);
            }
            else if (singleRow && useAltRow)
            {
                index++;

                if (index >= columns)
                {
                    index = 0;
                }

                Vector2 offset = new Vector2((float)index / columns - index / columns, (float)(rows * rowToAnimate / columns) / rows);
                renderer.materials[materialIndex].SetTextureOffset("_MainTex", offset);

                yield return new WaitForSeconds(1f / framesPerSecond);
            }
            else
            {
                index++;

                // Without singleRow, index walks every cell of the sheet.
                if (index >= rows * columns)
                {
                    index = 0;
                }

                // Index 10 with 8 columns gives x = 1.25 - 1 = 0.25 and y = (10 / 8 = 1) / 8 =
                // 0.125.
                Vector2 offset = new Vector2((float)index / columns - index / columns, (float)(index / columns) / rows);
                renderer.materials[materialIndex].SetTextureOffset("_MainTex", offset);

                yield return new WaitForSeconds(1f / framesPerSecond);
            }

            //check for infinite loop
            MiscUtils.RegisterWhileLoop(this);

        }
    }
}
