/*
 * Flips a shown/hidden state on each Toggle call and swaps which of the two sprites is visible.
 * The flag starts false, so the first call activates showingImage and hides hiddenImage.
 */
using UnityEngine ;

public class ToggleAdvancedDetails : MonoBehaviour
{
    bool showChannelCardDetails;

    public UISprite showingImage ;
    public UISprite hiddenImage ;

    public void Toggle()
    {
        if (showChannelCardDetails)
        {
            showChannelCardDetails = false;
            showingImage.gameObject.SetActive(false);
            hiddenImage.gameObject.SetActive(true);
        }
        else
        {
            showChannelCardDetails = true;
            showingImage.gameObject.SetActive(true);
            hiddenImage.gameObject.SetActive(false);
        }
    }
}
