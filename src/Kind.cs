/*
 * Pairs a Genus with an integer species from that genus's own enum, so one value can name a node,
 * tile, edge or bus type. A species of WILDCARD makes a Kind match every species of its genus, and
 * the implicit conversion from Genus produces such a Kind, so a Genus can be compared directly
 * against a specific Kind. Serialization writes both parts as enum names, and Deserialize reads
 * them back through ParseNames, which picks the enum to parse by genus.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Kind is a combined type with a Genus and Species (enum types) 
/// Genus is the main 'Version' eg Node or Tile 
/// Speciies is the exact type eg: .JackInput vs .VoltageInput 
/// </summary>

public struct Kind : ISerializable {
	public Genus genus;
	public int species;
	/// <summary>
	/// int.MinValue used as a species means any species; equality treats it as matching on either
	/// side.
	/// </summary>
	public const int WILDCARD = int.MinValue;

	public override bool Equals(object obj) {
	  // Only another Kind can be equal; the unboxed values then go through the wildcard-aware ==
	  // below.
	  if(obj == null || GetType() != obj.GetType()) {
		  return false;
	  }
		Kind kinkObj = (Kind)obj;
	  return this == kinkObj;
	}

	public override int GetHashCode() {
		int gvalue = (int)genus << 24;
		int svalue = unchecked((int)0xff000000); // how redudant is this kind of code really?
		svalue = ~svalue;   
		int species = this.species & svalue;
		return  gvalue & species;
	}

	public override string ToString() {
        return string.Format("Kind [Genus:{0}, Species:{1}]",genus, GetSpeciesName());
	}
	
	/// <summary>
	/// Species is cast to the enum belonging to the genus before naming; a genus with no case logs
	/// an error and yields an empty string.
	/// </summary>
	public string GetSpeciesName() {
        string speciesName = string.Empty;
		switch(genus) {
		case Genus.Node:
            speciesName = EnumUtils.GetName((Node.Types)species);
			break;
		case Genus.Tile:
            speciesName =EnumUtils.GetName((Tile.Types)species);
			break;
		case Genus.Edge:
            speciesName = EnumUtils.GetName((Edge.Types)species);
			break;
		case Genus.Bus:
            speciesName = EnumUtils.GetName((BusTypes)species);
			break;
		case Genus.Nil:
            speciesName = "Nil";
			break;
		default:
			Debug.LogError("Kind.GetSpeciesName No mapping for "+genus.ToString()+ " provided");
			break;
		}
		return speciesName;
	}

	public bool Is(Genus genus) {
		return this.genus == genus;
	}
	
	/// <summary>
	/// Stores enum names rather than numbers, so saved data depends on member names, not their
	/// numeric values.
	/// </summary>
	public object Serialize() {
		Dictionary<string,object> data = new Dictionary<string, object>();
		data.Add("genus",genus.ToString());
		data.Add("species",GetSpeciesName());
		return data;
	}
	
	/// <summary>
	/// Expects a dictionary with string values under "genus" and "species"; a missing key or
	/// another value type throws on lookup or cast.
	/// </summary>
	public void Deserialize(object data) {
		Dictionary<string, object> mapPack = (Dictionary<string, object>)data;
		string genusStr = (string)mapPack["genus"];
		string speciesStr = (string)mapPack["species"];

		Kind kind = ParseNames(genusStr,speciesStr);
		genus = kind.genus;
		species= kind.species;
	}
	
	#region Implicit conversions 
	public static implicit operator Kind(Genus genus) {
		return new Kind {genus = genus, species = WILDCARD};
	} 
	
	public static implicit operator Kind(Node.Types nodeType) {
		return new Kind {genus = Genus.Node, species = (int)nodeType};
	} 
	
	public static implicit operator Kind(Tile.Types tileType) {
		return new Kind {genus = Genus.Tile, species = (int)tileType};
	} 
	
	public static implicit operator Kind(Edge.Types edgeType) {
		return new Kind {genus = Genus.Edge, species = (int)edgeType};
	} 
	
	public static implicit operator Kind(BusTypes busType) {
		return new Kind {genus = Genus.Bus, species = (int)busType};
	}
	#endregion
	
	#region Equality statements -> overloaded operators for Kind
	/// <summary>
	/// Genus must match exactly; species matches if equal or if either side is WILDCARD. For
	/// example, a Node.Types member == Genus.Node is true, while any Node kind against any Tile
	/// kind is false.
	/// </summary>
	public static bool operator==(Kind a, Kind b) {
		return (a.genus == b.genus &&
		        (a.species == WILDCARD || b.species == WILDCARD ||
		         a.species == b.species));
	}
	
	
	/// <summary>
	/// Written as the exact negation of == so the two operators never disagree.
	/// </summary>
	public static bool operator!=(Kind a, Kind b) {
		return (a.genus != b.genus ||
		        (a.species != WILDCARD && b.species != WILDCARD && a.species != b.species));
	}
	#endregion

    #region Utilities
	public static Kind ParseNames(string genusName, string speciesName) {
        Genus genus = EnumUtils.Parse<Genus>(genusName);
		switch(genus) {
		case Genus.Node:
            return EnumUtils.Parse<Node.Types>(speciesName);
		case Genus.Tile:
			return EnumUtils.Parse<Tile.Types>(speciesName);
		case Genus.Edge:
			return EnumUtils.Parse<Edge.Types>(speciesName);
		case Genus.Bus:
			return EnumUtils.Parse<BusTypes>(speciesName);
		// Nil and unmapped genera log an error and return a wildcard Kind of that genus through
		// the implicit Genus conversion.
		case Genus.Nil:
		default:
			Debug.LogError("Kind.ParseNames - No mapping for "+genus);
			return genus;
		}
	}
    #endregion
}

/// <summary>
/// Lets dictionaries and sets compare Kinds with the wildcard-aware ==.
/// </summary>
public class KindsComparer : IEqualityComparer<Kind> {
	
	public bool Equals(Kind x, Kind y) {
		return x==y;
	}

	public int GetHashCode(Kind kind) {
		return kind.GetHashCode();
	}
}
