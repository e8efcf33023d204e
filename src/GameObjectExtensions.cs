using UnityEngine;

public static class GameObjectExtensions
{
    public static void SetVisible(this GameObject gameObject, bool isVisible) => gameObject.SetActive(isVisible);
}
