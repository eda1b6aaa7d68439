/*
 * Base types for messages: received ones parse their bytes while being constructed, outgoing ones
 * serialize through ToByte.
 */
using UnityEngine;
using LanraRel;

abstract class MsgDownBase {
	public MsgDownBase(byte[] data) {
		// Runs before any derived constructor body executes.
		ParseData(data);
	}

	protected abstract void ParseData(byte[] data);
}

abstract class MsgUpBase {
	public MsgUpBase() { }
	public MsgUpBase(string param) { }
	public abstract byte[] ToByte();
}
