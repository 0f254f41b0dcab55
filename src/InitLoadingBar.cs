/*
 * Fills a loading bar from two progress messages, each taking half of the bar. When the fill
 * reaches 1, the bar hides itself.
 */
using DorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class InitLoadingBar : MonoBehaviour
{
    [SerializeField]
    private Image fillImage;

    [SerializeField]
    private SynTextMeshPro progressLabel;

    private float initProgress = 0.0f;
    private float assetProgress = 0.0f;

    private float initProgressRatio = 0.5f;
    private float assetProgressRatio = 0.5f;

    private void Awake()
    {
        fillImage.fillAmount = 0.0f;

        Messenger<int>.AddListener("INIT_PROGRESS", OnInitUpdate);
        Messenger<int>.AddListener("ASSET_LOADING_PROGRESS", OnAssetUpdate);
    }

    private void OnDisable()
    {
        Messenger<int>.RemoveListener("INIT_PROGRESS", OnInitUpdate);
        Messenger<int>.RemoveListener("ASSET_LOADING_PROGRESS", OnAssetUpdate);
    }

    private void OnInitUpdate(int val)
    {
        gameObject.SetActive(true);
        // Values run from 0 to 100. An init value of 100 gives 0.5, and an asset value of 40 gives
        // 0.2, so the fill is 0.7.
        initProgress = (val / 100.0f) * initProgressRatio;
    }

    private void OnAssetUpdate(int val)
    {
        gameObject.SetActive(true);
        assetProgress = (val / 100.0f) * assetProgressRatio;
    }

    private void Update()
    {
        fillImage.fillAmount = initProgress + assetProgress;

        if (fillImage.fillAmount >= 1)
        {
            // Hiding runs OnDisable, which removes both listeners. Awake does not run again, so no
            // further messages reach this component.
            gameObject.SetActive(false);
        }
    }
}
