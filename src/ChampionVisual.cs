/*
 * Builds a champion model from ChampionManager's prefab and color tables, rebuilding only the
 * parts that changed. Each update copies the incoming data and keeps the previous copy. Refresh
 * compares the two and swaps the body, head or weapon prefab, or recolors the head material, as
 * needed. On enable it takes its data from a parent CardVisual's combat champion, or otherwise
 * from the player's champion.
 */
using UnityEngine;
using DorvaDex.Data;

public class ChampionVisual : MonoBehaviour
{
    private Transform BodyAsset;
    private Transform HeadAsset;
    private Transform HairAsset;
    private Transform WeaponAsset;

    private Material BodyMat;
    private Material HeadMat;
    private Material HairMat;
    private Material WeaponMat;

    /// <summary>
    /// These are copies, not the caller's objects, so later edits by the caller show only after
    /// Populate is called again.
    /// </summary>
    private ServiceChampionData championData;
    private ServiceChampionData oldChampionData;

    #region Life Cycle
    private void OnEnable()
    {
        Messenger.AddListener("UPDATED_DATA_CHAMPION", Refresh);

        CardVisual parentVisual = GetComponentInParent<CardVisual>();

        if (parentVisual)
        {
            // The parent card's data must be a ServiceCombatCardData. An unknown UID yields null,
            // which the copy turns into a default champion with every index at 0.
            UpdateChampionData(Managers.Champion.GetChampion((parentVisual.CardData as ServiceCombatCardData).CombatUID));
        }
        else
        {
            UpdateChampionData(Managers.Champion.ChampionData);
        }

        Refresh();
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_CHAMPION", Refresh);
    }
    #endregion

    public void Populate(ServiceChampionData championData)
    {
        UpdateChampionData(championData);
        Refresh();
    }

    private void UpdateChampionData(ServiceChampionData championData)
    {
        oldChampionData = this.championData;
        // The previous copy is kept so Refresh can tell which parts changed. On the first update
        // it is null, so everything is built.
        this.championData = new ServiceChampionData(championData);
    }


    public void Refresh()
    {
        // With no previous data every flag is true, so the first Refresh builds everything.
        // Otherwise, changing only SkinColor, for example, recolors the head's skin without
        // creating any prefab.
        bool refreshBody = oldChampionData == null || championData.BodyAsset != oldChampionData.BodyAsset;
        bool refreshBodySkin = oldChampionData == null || championData.BodyAsset != oldChampionData.BodyAsset || championData.SkinColor != oldChampionData.SkinColor;
        bool refreshHead = oldChampionData == null || championData.HeadAsset != oldChampionData.HeadAsset;
        bool refreshHeadHair = oldChampionData == null || championData.HeadAsset != oldChampionData.HeadAsset || championData.HairColor != oldChampionData.HairColor;
        bool refreshHeadEye = oldChampionData == null || championData.HeadAsset != oldChampionData.HeadAsset || championData.EyeColor != oldChampionData.EyeColor;
        bool refreshWeapon = oldChampionData == null || championData.WeaponAsset != oldChampionData.WeaponAsset;


        // The body goes first because the head and weapon are attached to points inside the body.
        if (refreshBody)
        {
            RefreshBody();
        }

        if (refreshHead)
        {
            RefreshHead();
        }

        if (refreshWeapon)
        {
            RefreshWeapon();
        }

        if (refreshBodySkin)
        {
            RefreshMat(HeadAsset, "_color_skin", Managers.Champion.SkinColors[championData.SkinColor]);
        }

        if (refreshHeadEye)
        {
            RefreshMat(HeadAsset, "_color_eyes", Managers.Champion.EyeColors[championData.EyeColor]);
        }

        if (refreshHeadHair)
        {
            RefreshMat(HeadAsset, "_color_hair", Managers.Champion.HairColors[championData.HairColor]);
        }
    }

    #region Refresh Helpers
    private void RefreshBody()
    {
        Transform parentNode = transform;
        Transform toAdd = Managers.Champion.BodyPrefabs[championData.BodyAsset].transform;

        // Needs to stop being a child so that it doesn't get destoryed with the current body
        if (HeadAsset)
        {
            HeadAsset.SetParent(null);
        }

        if (WeaponAsset)
        {
            WeaponAsset.SetParent(null);
        }

        if (BodyAsset != null)
        {
            Destroy(BodyAsset.gameObject);
            BodyAsset = null;
        }

        if (parentNode)
        {
            // The body prefab must contain an Animator. A zero-length crossfade starts GenericIdle
            // at once.
            BodyAsset = parentNode.CreateChild<Transform>(toAdd);
            BodyAsset.GetComponentInChildren<Animator>().CrossFade("GenericIdle", 0);
        }

        if (HeadAsset != null)
        {
            // The kept head is moved onto the new body's HeadPoint and reset by Identity; the
            // weapon below gets the same treatment at WeaponPoint.
            parentNode = BodyAsset.FindInHierarchy("HeadPoint");
            HeadAsset.SetParent(parentNode);
            HeadAsset.Identity();
        }

        if (WeaponAsset != null)
        {
            parentNode = BodyAsset.FindInHierarchy("WeaponPoint");
            WeaponAsset.SetParent(parentNode);
            WeaponAsset.Identity();
        }
    }

    private void RefreshHead()
    {
        // BodyAsset must exist, so RefreshBody has to run before this on the first build.
        Transform parentNode = BodyAsset.FindInHierarchy("HeadPoint");
        Transform toAdd = Managers.Champion.HeadPrefabs[championData.HeadAsset].transform;

        if (HeadAsset != null)
        {
            Destroy(HeadAsset.gameObject);
            HeadAsset = null;
        }

        if (parentNode)
        {
            // If the body has no HeadPoint, HeadAsset stays null and the color calls below return
            // early.
            HeadAsset = parentNode.CreateChild<Transform>(toAdd);
        }


        // Set Skin Color
        RefreshMat(HeadAsset, "_color_skin", Managers.Champion.SkinColors[championData.SkinColor]);
        // Set Eye Color
        RefreshMat(HeadAsset, "_color_eyes", Managers.Champion.EyeColors[championData.EyeColor]);
        // Set Hair Color
        RefreshMat(HeadAsset, "_color_hair", Managers.Champion.HairColors[championData.HairColor]);
    }

    private void RefreshWeapon()
    {
        Transform parentNode = BodyAsset.FindInHierarchy("WeaponPoint");
        Transform toAdd = Managers.Champion.WeaponPrefabs[championData.WeaponAsset].transform;

        if (WeaponAsset != null)
        {
            Destroy(WeaponAsset.gameObject);
            WeaponAsset = null;
        }

        if (parentNode)
        {
            WeaponAsset = parentNode.CreateChild<Transform>(toAdd);
        }
    }

    private static void RefreshMat(Transform asset, string name, Color color)
    {
        if (asset == null)
        {
            return;
        }

        // Only the first Renderer found under the asset is recolored. Reading material gives that
        // renderer its own material instance, so the shared asset is left unchanged.
        Renderer renderer =  asset.GetComponentInChildren<Renderer>();

        if (renderer)
        {
            renderer.material.SetColor(name, color);
        }
    }
    #endregion
}
