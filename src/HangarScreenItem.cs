/*
 * A hangar screen tile for one plane type. Start reads the user's rank for that type and fills
 * price, health, attack, build time, space, sprite and one star per rank from the server's
 * per-rank tables. For type None it shows a coming-soon face instead. Clicks and queue
 * recalculation go to MultiplayerHangarController. QueueOne and Pause drive the queued-count badge
 * and the ConstructProgressBar, and Disable dims the tile and flags it.
 */
using System;
using UnityEngine;
using TMPro;

public class HangarScreenItem : MonoBehaviour
{
    public MultiplayerHangarController Controller;
    public ConstructProgressBar progressBar;
    public TextMeshPro TimeText;
    public Transform firstStarPosition;
    public GameObject starPrefab;
    public GameObject comingSoon;
    public GameObject holder;
    public TextMesh amountInQueue;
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

    /// <summary>
    /// Set only by Disable; nothing here clears it.
    /// </summary>
    private bool disabled;

    void Start()
    {
        // For type None only placeholder texts are set; Rank, Price and the stats keep their
        // inspector values.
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
            // Ranks start at 1 and index the tables at rank minus 1, so planerank 2 reads index 1
            // of each table; the rank must lie between 1 and the table length.
            int rank = UserManager.Instance.User.planerank;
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
            
            // Draws one star per rank, 0.3 units apart along x from the anchor: rank 3 puts stars
            // at x, x+0.3 and x+0.6, all parented under the anchor.
            var starPosition = firstStarPosition.position;
            for (int i = 0; i < rank; i++)
            {
                var star = Instantiate(starPrefab, starPosition, Quaternion.identity);
                star.transform.parent = firstStarPosition.transform;
                // Assigning transform.parent keeps the world scale; resetting the local scale
                // makes each star take the anchor's scale.
                star.transform.localScale = Vector3.one;
                starPosition.x += 0.3F;
            }
        }
        else if(airplaneType == MultiplayerAirplaneType.Seaplane)
        {
            holder.SetActive(true);
            comingSoon.SetActive(false);
            Title.text = i18n.i.t("Seaplane", true);
            int rank = UserManager.Instance.User.seaplanerank;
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
    public void RecalculateTrainingQueue()
    {
        Controller.RecalculateTrainingQueue(this);
    }
    void OnMouseUpAsButton()
    {
        Controller.Select(this);
    }
    /// <summary>
    /// A count of 0 or less hides the badge and leaves the progress bar alone. Otherwise the badge
    /// reads, for example, 3x, bounces to 1.5 when a Motion is attached, and the bar restarts from
    /// the given begin time, seconds per plane and count.
    /// </summary>
    public void QueueOne(DateTime beginTime, int secondsPerPlane, int count)
    {
        if(count <= 0)
        {
            amountInQueue.gameObject.SetActive(false);
            return;
        }
        Debug.LogError("begintime:"+beginTime+" secondsperplane:"+secondsPerPlane + " count:"+count);
        amountInQueue.gameObject.SetActive(true);
        amountInQueue.text = count + "x";
        Motion motion = amountInQueue.GetComponent<Motion>();
        if(motion != null)
        {
            motion.ScaleBounce(1.5f);
        }
        progressBar.Init(beginTime, secondsPerPlane, count);
    }
    public void Pause(bool pause)
    {
        Debug.LogError("pausing:"+pause);
        progressBar.Pause(pause);
    }
    /// <summary>
    /// Unlike QueueOne, this shows the badge for any count, with no bounce and no check for zero.
    /// </summary>
    public void Pause(int count, bool pause)
    {
        Debug.LogError("pausing count:" + count+":"+pause);
        amountInQueue.gameObject.SetActive(true);
        amountInQueue.text = count+"x";
        progressBar.Pause(pause);
    }
    public bool IsDisabled()
    {
        return disabled;
    }
    /// <summary>
    /// Half alpha is set on this object's SpriteRenderer, which must exist, and on the direct
    /// children of the tile and of holder that have one; deeper descendants keep their alpha.
    /// </summary>
    public void Disable()
    {
        disabled = true;
        // Renderer.material gives this renderer its own material copy, so other objects sharing
        // the material are not dimmed.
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
