/*
 * Serializable data shapes for a support ticket and its messages, wrapped in InitialSupportData.
 * Their public fields let Unity's JSON serializer fill them from a server reply.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Security.Cryptography;
using SimpleJSON;


[System.Serializable]
public class SupportMessage
{
	public bool isCust;
	public string message;
	public int timestamp;
}

[System.Serializable]
public class TicketData
{
	public int debug;
	public int ticketID;
	public int lastMessageTime;
    public int status;
	/// <summary>
	/// Starts as an empty list, so a ticket created in code has no null message collection.
	/// </summary>
	public List<SupportMessage> messages = new List<SupportMessage>();
}

[System.Serializable]
public class InitialSupportData
{
	public TicketData ticketData;
}
