/*
 * Declares a generic serializable base class where T is the derived type itself; the
 * SerializationInfo constructor passes deserialization through to DataSerializer.
 */
using NibbleString;
using System;
using System.Runtime.Serialization;
using CustomDataTypes;
using UnityEngine;
public partial class ServerInit {
	[Serializable]
	public class BaseInit<T> : DataSerializer<T>, IBaseInit where T : BaseInit<T> {
        public BaseInit() { }
        public BaseInit(SerializationInfo info, StreamingContext context) :base(info, context) { }
	}

}
