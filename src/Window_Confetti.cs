/*
 * Shows falling confetti on a UI panel. Show_Instance clears the container and spawns 100 pieces.
 * Update then moves each piece, drops pieces that fall past the bottom, and adds more every 0.033
 * s. Pieces move on unscaled time, so a slowed time scale does not slow them.
 */
using UnityEngine;

public class Window_Confetti : MonoBehaviour {

    private static Window_Confetti instance;

    public Transform pfWindow_Confetti_Single;

    private Transform container;
    public Color[] colors;

    private System.Collections.Generic.List<Confetti> confettiList;
    private float spawnTimer;

    private void Awake() {
        instance = this;

        // Zero offsets make the rect match its anchors exactly.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;

        container = transform.Find("Container");
        MyUtils.DestroyChildren(container);  // Destroy Templates in editor testing version

        Hide();
    }

    /// <summary>
    /// confettiList is only created in Show_Instance. Awake hides the object, so Update does not
    /// run before the first Show.
    /// </summary>
    private void Update() {
        // Update Confetti
        for (int i = 0; i < confettiList.Count; i++) {
            if (confettiList[i].Update()) {
                // Confetti expired
                confettiList.RemoveAt(i);
                // Stepping i back keeps the element that shifted into slot i from being skipped.
                i--;
            }
        }

        spawnTimer -= Time.unscaledDeltaTime;
        if (spawnTimer <= 0f) {
            // Every 0.033 s of real time, 0 to 4 pieces are added, since the int overload of
            // Random.Range excludes its upper bound.
            spawnTimer = .033f;
            int cnt = Random.Range(0, 5);
            for (int i=0; i<cnt; i++) {
                confettiList.Add(SpawnConfetti());
            }
        }
    }

    public void Show_Instance () {
        transform.gameObject.SetActive(true);
        // A new list each show; pieces from an earlier show are destroyed first.
        MyUtils.DestroyChildren(container);
        confettiList = new System.Collections.Generic.List<Confetti>();

        for (int i = 0; i < 100; i++) {
            confettiList.Add(SpawnConfetti());
        }
    }

    private Confetti SpawnConfetti() {
        float width = container.GetComponent<RectTransform>().rect.width;
        // Pieces disappear once they fall more than the container's height below the origin.
        float baseY = -container.GetComponent<RectTransform>().rect.height;
        // Pieces spawn across the container's width at y = 30 and fall at 50 to 150 units per
        // second.
        Vector2 pos = new Vector2(Random.Range(-width / 2f, width / 2f), 30f);
        Vector2 dir = new Vector2(0, Random.Range(-.5f, -1.5f));
        float dirMul = 100f;
        dir *= dirMul;
        return new Confetti(pfWindow_Confetti_Single, container, pos, dir, baseY, GetRandomColor());
    }

    private Color GetRandomColor() {
        return colors[Random.Range(0, colors.Length)];
    }

    public void Hide_Instance () {
        transform.gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }
    public static void Hide() {
        instance.Hide_Instance();
    }


    /// <summary>
    /// One piece of confetti: its own instantiated object, a position and velocity in anchored
    /// coordinates, and a spin.
    /// </summary>
    private class Confetti {

        private Transform transform;
        private RectTransform rectTransform;

        private Vector2 pos;
        private Vector2 dir;

        private float disappearY;
        private Vector3 euler;
        private float eulerSpeed;
        
        public Confetti (Transform prefab, Transform container, Vector2 pos, Vector2 dir, float disappearY, Color color) {
            transform = Instantiate(prefab);
            this.pos = pos;
            this.dir = dir;
            this.disappearY = disappearY;

            transform.SetParent(container, false);
            rectTransform = transform.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = pos;
            // Each side is 12 to 18 units.
            rectTransform.sizeDelta = new Vector2(15f * Random.Range(.8f, 1.2f), 15f * Random.Range(.8f, 1.2f));

            euler = new Vector3(0, 0, Random.Range(0, 360));
            eulerSpeed = Random.Range(100f, 200f);
            // Spins at 100 to 200 degrees per second, in a direction picked by a coin flip.
            eulerSpeed *= Random.Range(0, 2) == 0 ? +1f : -1f;
            transform.localEulerAngles = euler;

            transform.GetComponent<UnityEngine.UI.Image>().color = color;
        }

        /**
         *  Returns true if confetti has finished (gone past disappear Y position), false otherwise
         * **/
        public bool Update () {
            pos += dir * Time.unscaledDeltaTime;
            rectTransform.anchoredPosition = pos;

            euler.z += eulerSpeed * Time.unscaledDeltaTime;
            transform.localEulerAngles = euler;

            // Past disappearY the object is destroyed, and true tells Window_Confetti.Update to
            // drop the piece from the list.
            if(pos.y < disappearY) {
                MonoBehaviour.Destroy(transform.gameObject);
                return true;
            }
            return false;
        }
    }
}
