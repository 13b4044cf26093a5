using UnityEngine;

public class IAPManager : MonoBehaviour
{
    public static IAPManager Instance;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void InitializePurchasing() { }
    public string GetLocalizedCurrency(string productId) { return null; }
    public void SetItemValue(int gold) { }
}
