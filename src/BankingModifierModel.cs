using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// A modifier with an on flag and a banking amount.
/// </summary>
[Serializable]
public class BankingModifierModel : ModifierModel {
	
	[JsonConstructor]
	BankingModifierModel() {
		ModifierType = ModifierType.Banking;
	}
	
	public BankingModifierModel(float banking) : this() {
		_propertyList = new List<ModifierProperty>();
		_propertyList.Add(new ModifierProperty("IsEnabled", true));
		_propertyList.Add(new ModifierProperty("Banking", banking));
	}
	
	// Interface
	public override ModifierModel Clone() {
		return new BankingModifierModel {
			PropertyList = PropertyList.Select(x => x.Clone()).ToList()
		};
	}
	
	/// <summary>
	/// When enabled, returns a new list with the same values and times; the banking amount is not
	/// read here.
	/// </summary>
	public override List<ValueTime> Modify(List<ValueTime> valueTimeList) {
		bool isEnabled = GetBoolProperty("IsEnabled");
		if (isEnabled) {
			List<ValueTime> modifiedValueTimeList = new List<ValueTime>();
			for (int i = 0; i < valueTimeList.Count; i++) {
				float value = valueTimeList[i].Value;
				float time = valueTimeList[i].Time;
				modifiedValueTimeList.Add(new ValueTime(value, time));
			}
			return modifiedValueTimeList;
		}
		// When disabled, the input list itself is returned.
		return valueTimeList;
	}
	public override List<TransformTime> Modify(List<TransformTime> transformTimeList) {
		throw new NotImplementedException();
	}
}
