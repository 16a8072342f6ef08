/*
 * Contract for objects that handle a message id, a payload and a callback.
 */
using UnityEngine;
using System;

public interface MsgMediator {
	void handleMsg(MsgFacade.MsgType msgId,object body,Action action);
}
