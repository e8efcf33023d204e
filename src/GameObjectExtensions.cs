using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Shows or hides the object by activating or deactivating it.
    /// </summary>
    public static void SetVisible(this GameObject gameObject, bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }
}
