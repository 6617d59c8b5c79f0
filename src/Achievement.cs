/// <summary>
/// One achievement: Name keys its sprite and texts, Id is the Google Play id, Diamonds is paid when
/// it is claimed. Achievements stores its request queue with XmlSerializer, which needs the empty
/// constructor and the public fields.
/// </summary>
public class Achievement
{
    public string Name;
    public string Id;
    public int Diamonds;
    public AchievementStatus Status;

    public Achievement() { }

    public Achievement(string Name, string Id, int Diamonds, AchievementStatus Status)
    {
        this.Name = Name;
        this.Id = Id;
        this.Diamonds = Diamonds;
        this.Status = Status;
    }
}
