using UnityEngine;

public class IAPManager : MonoBehaviour
{
    public static IAPManager Instance;

    public void InitializePurchasing() { }
    public string GetLocalizedCurrency(string productId) { return null; }
    public void SetItemValue(int gold) { }
}
