/*
 * Declares shared enumerations and delegates: options and states for the Go tweening code, which
 * other_CommonUtil calls through Go.to, plus LitJson's internal member metadata, a Condition enum
 * and the import and export callback types.
 */
using System;
using System.Reflection;

public enum GoDuplicatePropertyRuleType
{
	None,
	RemoveRunningProperty,
	DontAddCurrentProperty
}

public enum GoLogLevel
{
	None,
	Info,
	Warn,
	Error
}

public enum GoLookAtType
{
	None,
	NextPathNode,
	TargetTransform
}

public enum GoLoopType {
	RestartFromBeginning,
	PingPong
}

/// <summary>
/// Flags values are separate bits, so shake types combine: Position | Eulers equals 5.
/// </summary>
[Flags]
public enum GoShakeType {
	Position = 1 << 0,
	Scale = 1 << 1,
	Eulers = 1 << 2
}

public enum GoSmoothingType {
	Lerp,
	Slerp
}

public enum GoSplineType {
	StraightLine,
	QuadraticBezier,
	CubicBezier,
	CatmullRom
}

public enum GoTweenState {
	Running,
	Paused,
	Complete,
	Destroyed
}

public enum GoUpdateType {
	Update,
	LateUpdate,
	FixedUpdate,
	TimeScaleIndependentUpdate
}

public interface IGenericProperty {
	string propertyName { get; }
}

namespace LitJson {
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
	}

	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}

	internal delegate object ImporterFunc (object input);

	public delegate IJsonWrapper WrapperFactory ();

	/// <summary>
	/// The public generic exporter and the internal object-based exporter share a name; C# tells
	/// them apart by their number of type parameters.
	/// </summary>
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

	internal delegate void ExporterFunc (object obj, JsonWriter writer);

	public delegate TValue ImporterFunc<TJson, TValue> (TJson input);
}
