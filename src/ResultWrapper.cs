/*
 * Result payload listing user ids with each user's current coin count, wrapped for the network.
 */
using System;

//本协议发送客户端返回的数据
//request_result

[Serializable]
public class OneResult
{
    public string user_id;
    public int current_coin;
}

[Serializable]
public class OneResultList
{
    public OneResult[] list;
}


[Serializable]
public class ResultWapper : NetBaseData
{
    public OneResultList data;
}
