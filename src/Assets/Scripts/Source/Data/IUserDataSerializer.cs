/// <summary>
/// Deserialize returns a UserData.
/// </summary>
public interface IUserDataSerializer
{
    UserData Deserialize();
    void Serialize(UserData userData);
}
