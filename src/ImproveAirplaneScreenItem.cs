/*
 * A tile on the plane upgrade screen showing one rank of a plane type. RefreshInfo removes the old
 * stars and fills price, health, attack, build time, space, sprite and one star per rank from the
 * server's per-rank tables. It uses the tile's Rank, or the user's current rank when Rank is 0.
 * ImproveAirplanesController sets Rank and calls RefreshInfo both for the owned-rank tiles and for
 * its next-rank preview. Clicks go to its Select unless ignoreClick is set, and QueueOne starts
 * the upgrade bar.
 */
using System;
using UnityEngine;
using TMPro;

public class ImproveAirplaneScreenItem : MonoBehaviour
{
    public ImproveAirplanesController Controller;
    public UpgradeAirplaneProgressBar progressBar;
    /// <summary>
    /// When true, clicks are ignored and Select is never called for this tile.
    /// </summary>
    public bool ignoreClick;
    public TextMeshPro TimeText;
    public Transform firstStarPosition;
    public GameObject starPrefab;
    public GameObject comingSoon;
    public GameObject holder;
    public SpriteRenderer airplaneSprite;
    public PlaneType Type;
    public MultiplayerAirplaneType airplaneType;
    public int Price;
    public int Rank;
    public int Health;
    public int Fire;
    public string DescriptionTitle;
    public string Description;
    public TextMesh Title;
    public TextMesh PriceText;
    public TextMesh SpaceText;

    private bool disabled;

    void Start()
    {
        // The controller's RecalculateLevel may already have refreshed this tile; each call
        // replaces its stars.
        RefreshInfo();
    }
    public void RefreshInfo()
    {
        // Destroy takes effect at the end of the frame, so the loop over the children is not
        // disturbed and the old stars vanish after the new ones are added.
        foreach (Transform star in firstStarPosition)
            Destroy(star.gameObject);
        if(airplaneType == MultiplayerAirplaneType.None)
        {
            holder.SetActive(false);
            comingSoon.SetActive(true);
            PriceText.text = "...";
            SpaceText.text = "...";
            DescriptionTitle = i18n.i.t("Top Secret", true);
            Description = i18n.i.t("Coming Soon", true);
            return;
        }
        if(airplaneType == MultiplayerAirplaneType.Airplane)
        {
            holder.SetActive(true);
            comingSoon.SetActive(false);
            Title.text = i18n.i.t("Airplane", true);
            // Rank 0 means the user's current rank: with Rank 0 and planerank 2 the tile shows
            // rank 2 and keeps Rank at 2, so a later refresh reuses 2 until Rank is reset. A
            // preview with Rank 3 reads index 2.
            int rank = Rank;
            if(rank == 0)
            {
                rank = UserManager.Instance.User.planerank;
            }
            Rank = rank;
            Price = ServerCaller.Instance.airplaneInfo.price[rank - 1];
            Health = ServerCaller.Instance.airplaneInfo.health[rank - 1];
            Fire = ServerCaller.Instance.airplaneInfo.attack[rank - 1];
            DescriptionTitle = i18n.i.t("Airplane", true);
            Description = i18n.i.t("AirplaneDescription", true);
            TimeText.text = MultiplayerSettings.SecondsToCute(ServerCaller.Instance.airplaneInfo.buildtime[rank - 1]);
            
            PriceText.text = Price.ToString();
            SpaceText.text = ServerCaller.Instance.airplaneInfo.space[rank - 1].ToString();
            Type = ServerCaller.Instance.airplaneInfo.planetype[rank - 1];
            airplaneSprite.sprite = Resources.Load<Sprite>(Type + "256");
            
            // One star per rank, 0.3 units apart from the anchor, so rank 3 draws three stars.
            var starPosition = firstStarPosition.position;
            for (int i = 0; i < rank; i++)
            {
                var star = Instantiate(starPrefab, starPosition, Quaternion.identity);
                star.transform.parent = firstStarPosition.transform;
                star.transform.localScale = Vector3.one;
                starPosition.x += 0.3F;
            }
        }
        else if(airplaneType == MultiplayerAirplaneType.Seaplane)
        {
            holder.SetActive(true);
            comingSoon.SetActive(false);
            Title.text = i18n.i.t("Seaplane", true);
            int rank = Rank;
            if (rank == 0)
            {
                rank = UserManager.Instance.User.seaplanerank;
            }
            Rank = rank;
            Price = ServerCaller.Instance.seaplaneInfo.price[rank - 1];
            Health = ServerCaller.Instance.seaplaneInfo.health[rank - 1];
            Fire = ServerCaller.Instance.seaplaneInfo.attack[rank - 1];
            DescriptionTitle = i18n.i.t("Airplane", true);
            Description = i18n.i.t("AirplaneDescription", true);
            TimeText.text = MultiplayerSettings.SecondsToCute(ServerCaller.Instance.seaplaneInfo.buildtime[rank - 1]);
            PriceText.text = Price.ToString();
            SpaceText.text = ServerCaller.Instance.seaplaneInfo.space[rank - 1].ToString();
            Type = ServerCaller.Instance.seaplaneInfo.planetype[rank - 1];
            Debug.LogError("seaplane type:" + Type);
            airplaneSprite.sprite = Resources.Load<Sprite>(Type + "256");

            var starPosition = firstStarPosition.position;
            for (int i = 0; i < rank; i++)
            {
                var star = Instantiate(starPrefab, starPosition, Quaternion.identity);
                star.transform.parent = firstStarPosition.transform;
                star.transform.localScale = Vector3.one;
                starPosition.x += 0.3F;
            }
        }
    }

    void OnMouseUpAsButton()
    {
        if(ignoreClick)
        {
            return;
        }
        Controller.Select(this);
    }
    /// <summary>
    /// The controller recalculates the level and refreshes every tile in its list.
    /// </summary>
    public void RecalculateLevel()
    {
        Controller.RecalculateLevel();
    }

    /// <summary>
    /// Only a begin time and a duration; unlike the hangar tile there is no count.
    /// </summary>
    public void QueueOne(DateTime beginTime, int secondsPerPlane)
    {
        progressBar.Init(beginTime, secondsPerPlane);
    }
    public bool IsDisabled()
    {
        return disabled;
    }
    /// <summary>
    /// Dims this object's SpriteRenderer, which must exist, to half alpha, along with the direct
    /// children of the tile and of holder that have one. Renderer.material makes a per-renderer
    /// copy, so shared materials stay unchanged.
    /// </summary>
    public void Disable()
    {
        disabled = true;
        Color color = GetComponent<SpriteRenderer>().material.color;
        color.a = .5f;
        GetComponent<SpriteRenderer>().material.color = color;
        foreach (Transform child in transform)
        {
            if (child.GetComponent<SpriteRenderer>() != null)
            {
                color = child.GetComponent<SpriteRenderer>().material.color;
                color.a = .5f;
                child.GetComponent<SpriteRenderer>().material.color = color;
            }
        }
        foreach (Transform child in holder.transform)
        {
            if (child.GetComponent<SpriteRenderer>() != null)
            {
                color = child.GetComponent<SpriteRenderer>().material.color;
                color.a = .5f;
                child.GetComponent<SpriteRenderer>().material.color = color;
            }
        }
    }
}
