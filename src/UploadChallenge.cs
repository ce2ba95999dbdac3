/*
 * Challenge id payload and its network wrapper.
 */
using System;

[Serializable]
public class UploadChallenge
{
    // Challenge ID
    public string challenge_id;
}

[Serializable]
public class UploadChallengeWrapper : NetBaseData
{
    public UploadChallenge data;
}
