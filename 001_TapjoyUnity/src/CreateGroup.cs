/*
 * Dialog that creates a group named by the typed text, owned by this user with a limit of five,
 * hands it to GroupsManager and closes; cancel just closes.
 */
using UnityEngine;

public class CreateGroup : MonoBehaviour
{
    public UILabelDynamic inputLabel;
    void Start()
    {
    }

    void DoCancel()
    {
        GameObject.Destroy(gameObject);
    }

    void DoCreate()
    {
        if (inputLabel.TextKey.Length > 0)
        {
            // The id joins the owner id and the name, so a second group with the same name is
            // rejected by AddGroup.
            Group group = new Group()
            {
                GroupId = ConfigFile.UserId + "_" + inputLabel.TextKey,
                GroupName = inputLabel.TextKey,
                Owner = ConfigFile.UserId,
                Members = new System.Collections.Generic.List<string>(),
                MaxLimit = 5,
                LastUpdated = NetworkLobby.ServerTime.ToString()
            };

            GroupsManager.Instance.AddGroup(group);

            GameObject.Destroy(gameObject);
        }
    }
}
