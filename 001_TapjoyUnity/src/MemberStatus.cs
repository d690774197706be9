/*
 * Plain record of an integer status code and an untyped message object.
 */
using UnityEngine;

public class MemberStatus 
{
    public int status;
    public object message;
}
