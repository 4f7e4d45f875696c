using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A table whose rows (its children) slide in with a tween when it is laid out.
    /// </summary>
    public class UITableExt : MonoBehaviour
    {
        /// <summary>The height of one row.</summary>
        public float itemSize = 100;

        /// <summary>Whether the rows play their tween when the table is laid out.</summary>
        public bool IsPlayTween = true;

        /// <summary>Lays the rows out, one itemSize apart.</summary>
        public void Initalize()
        {
            // Row i sits at y = -i * itemSize. With itemSize 100 the third row (i = 2) sits at
            // -200.
            for (var i = 0; i < transform.childCount; i++)
                transform.GetChild(i).localPosition = new Vector3(0, -i * itemSize, 0);
        }

        public void ClearTableGo()
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same while
            // this loop runs.
            for (var i = transform.childCount - 1; i >= 0; i--)
                Destroy(transform.GetChild(i).gameObject);
        }
    }
}
