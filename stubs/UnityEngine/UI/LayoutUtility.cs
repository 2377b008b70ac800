// Stand-in for UnityEngine.UI.LayoutUtility: reads the preferred size of the layout elements on a rect.
namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        // The largest preferred height among the rect's Text components, 0 when it has none (the
        // only layout element the game measures). As in Unity, inactive or disabled ones do not count;
        // GetComponents does not fill in a missing Text.
        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0f;
            foreach (Text text in rect.GetComponents<Text>())
            {
                if (text.isActiveAndEnabled)
                {
                    height = Mathf.Max(height, text.preferredHeight);
                }
            }
            return height;
        }
    }
}
