using System.Collections.Generic;

/// <summary>
/// The secret events of the scripted-event database, by kind of secret (filled while the events load).
/// </summary>
public class SecretManager
{
    public Dictionary<SecretTypeEnum, List<SecretEvent>> Secrets = new Dictionary<SecretTypeEnum, List<SecretEvent>>();

    public SecretManager()
    {
        foreach (SecretTypeEnum type in System.Enum.GetValues(typeof(SecretTypeEnum)))
        {
            Secrets[type] = new List<SecretEvent>();
        }
    }
}
