// Stand-in for PhotonView and PhotonViewID of Photon Unity Networking classic (Exit Games); not the real PUN.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonViewID
{
	public readonly int ID;
	public readonly PhotonPlayer owner;

	public PhotonViewID(int _id, PhotonPlayer _owner)
	{
		ID = _id;
		owner = _owner;
	}

	public override string ToString()
	{
		return "(" + ID + ")";
	}
}

public class PhotonView : MonoBehaviour
{
	public PhotonViewID viewID;
	public int group;
	public object[] instantiationData;

	public PhotonPlayer owner
	{
		get { return viewID != null ? viewID.owner : null; }
	}

	// one machine: the RPC runs here when the targets include the local player (never for Others)
	public void RPC(string _methodName, PhotonTargets _target, params object[] _parameters)
	{
		bool local = _target == PhotonTargets.All || _target == PhotonTargets.AllBuffered
			|| (_target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		Send(_methodName, local, _parameters);
	}

	public void RPC(string _methodName, PhotonPlayer _targetPlayer, params object[] _parameters)
	{
		Send(_methodName, _targetPlayer == PhotonNetwork.player, _parameters);
	}

	// patched member of the game's PUN copy: the flag says whether the message is sent reliably
	public void RPC(bool _reliable, string _methodName, PhotonTargets _target, params object[] _parameters)
	{
		RPC(_methodName, _target, _parameters);
	}

	void Send(string _methodName, bool _local, object[] _parameters)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped.");
			return;
		}
		if (_local) Execute(_methodName, _parameters ?? new object[0]);
	}

	// calls the [RPC] method of that name on every MonoBehaviour of this GameObject
	void Execute(string _methodName, object[] _args)
	{
		bool found = false;
		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
		{
			List<MethodInfo> candidates = RpcMethods(behaviour.GetType(), _methodName);
			object[] callArgs = null;
			// The second pass converts numbers and enums. PUN's parameter check has no such
			// conversion, so a call PUN would reject for a mismatched type can run here.
			MethodInfo method = candidates.Find(m => (callArgs = Bind(m.GetParameters(), _args, false)) != null)
				?? candidates.Find(m => (callArgs = Bind(m.GetParameters(), _args, true)) != null);
			if (method == null) continue;
			found = true;
			try
			{
				method.Invoke(behaviour, callArgs);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + _methodName + "\" marked with the [RPC] property, taking " + _args.Length + " arguments");
	}

	static List<MethodInfo> RpcMethods(Type _type, string _methodName)
	{
		List<MethodInfo> methods = new List<MethodInfo>();
		HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
		for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == _methodName && seen.Add(m.GetBaseDefinition()) && IsRpc(m)) methods.Add(m);
		return methods;
	}

	static bool IsRpc(MethodInfo _method)
	{
		foreach (object attribute in _method.GetCustomAttributes(true))
			if (attribute.GetType().Name == "RPC" || attribute.GetType().Name == "RPCAttribute") return true;
		return false;
	}

	// the arguments for the parameters (missing optional ones get their default); numbers and enums converted when allowed
	static object[] Bind(ParameterInfo[] _parameters, object[] _args, bool _convert)
	{
		if (_args.Length > _parameters.Length) return null;
		object[] result = new object[_parameters.Length];
		for (int i = 0; i < _parameters.Length; i++)
		{
			Type type = _parameters[i].ParameterType;
			object arg = i < _args.Length ? _args[i] : null;
			if (i >= _args.Length)
			{
				// Defaults fill missing optional arguments here. PUN needs exactly as many
				// arguments as the method has parameters.
				if (!_parameters[i].IsOptional) return null;
				result[i] = _parameters[i].DefaultValue;
			}
			else if (arg == null ? !type.IsValueType : type.IsInstanceOfType(arg)) result[i] = arg;
			else if (_convert && arg != null && IsNumber(type) && IsNumber(arg.GetType()))
				result[i] = type.IsEnum
					? Enum.ToObject(type, Convert.ChangeType(arg, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture))
					: Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
			else return null;
		}
		return result;
	}

	static bool IsNumber(Type _type)
	{
		return (_type.IsPrimitive && _type != typeof(bool) && _type != typeof(char) && _type != typeof(IntPtr) && _type != typeof(UIntPtr)) || _type.IsEnum;
	}
}
