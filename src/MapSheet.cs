/*
 * Holds game definitions read from the "MapSheet" text asset in Resources. Load parses the
 * children of the first Map element by tag into six dictionaries, where a later entry replaces an
 * earlier one with the same key. SaveDefinitions writes all six back under a single Map root. It
 * also implements IConfigData identity and offers two lookup helpers.
 */
using UnityEngine;
using System;
using System.Xml;
using TabTale;
using System.Collections.Generic;
using LitJson;
using BelvaBexUtilities.Lava;

public class MapSheet:IConfigData
{

    [JsonIgnore]
	public const string TagName = "Map";

    public Dictionary<string, TowerDefinition> mapDefinitions = new Dictionary<string, TowerDefinition>();
    public Dictionary<string, IslandDefinition> islandDefinitions = new Dictionary<string, IslandDefinition>();
	public Dictionary<string, BaronDef> baronDefs = new Dictionary<string, BaronDef>();
    public Dictionary<string, DragonDef> dragonDefs = new Dictionary<string, DragonDef>();
    public Dictionary<string, StructureDef> structureDefs = new Dictionary<string, StructureDef>();
    public Dictionary<string, HeroDef> heroDefs = new Dictionary<string, HeroDef>();


    public MapSheet()
	{
	}

	public void Load()
	{
        mapDefinitions.Clear();
        islandDefinitions.Clear();
		
		UnityEngine.Object asset = Resources.Load("MapSheet");
		TextAsset text = asset as TextAsset;
		XmlDocument document = new XmlDocument();
		// With no resolver, external DTDs or entities referenced by the XML are not fetched.
		document.XmlResolver = null;
		document.LoadXml(text.text);
		
		// Only the first Map element is read; XmlNodeList returns null for a missing index, so a
		// file without it loads nothing.
		XmlNode defNode = document.GetElementsByTagName(TagName)[0];
		if (defNode != null)
		{
			// Children with any other tag are ignored.
			foreach (XmlNode node in defNode.ChildNodes)
			{
				if (node.Name == "Tower")
				{
					TowerDefinition def = TowerDefinition.CreateFrom(node);
					mapDefinitions[def.name] = def;

				}
				else if (node.Name == "IslandDefinition")
				{
					IslandDefinition def = IslandDefinition.CreateFrom(node);
					islandDefinitions[def.name] = def;
				}
				else if (node.Name == "Baron")
				{
					BaronDef def = BaronDef.CreateFrom(node);
					// Barons are keyed by their numeric ID as text rather than by name.
					baronDefs[def.baronID.ToString()] = def;
		
				}
				else if (node.Name == "Dragon")
				{
					DragonDef def = DragonDef.CreateFrom(node);
					dragonDefs[def.name] = def;
				}
				else if (node.Name == "Structure")
				{
					StructureDef def = StructureDef.CreateFrom(node);
					structureDefs[def.name] = def;
				}
				else if (node.Name == HeroDef.TagName)
				{
					HeroDef def = HeroDef.CreateFrom(node);
					// Heroes are keyed by prefab name.
					heroDefs[def.prefabName] = def;
				}
				
				
			}
		}
	}
	
	public void SaveDefinitions()
	{
		// Writes beside the loaded asset under Application.dataPath, replacing the file.
		string fileName = UnityEngine.Application.dataPath +"/Resources/MapSheet.xml";
		
		// A null encoding makes XmlTextWriter write UTF-8 without its own declaration, which the
		// processing instruction below supplies.
		using (XmlTextWriter writer = new XmlTextWriter(fileName, null))
		{
			writer.Formatting = Formatting.Indented;
			writer.IndentChar = '\t';
			writer.Indentation = 1;
			writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
			
			writer.WriteStartElement(TagName);
			
			// Groups are written as towers, islands, barons, dragons, structures, then heroes;
			// order within a group follows dictionary enumeration.
			foreach (TowerDefinition tDef in this.mapDefinitions.Values)
			{
				tDef.Save(writer);
			}
			foreach (IslandDefinition def in this.islandDefinitions.Values)
			{
				def.Save(writer);
			}
			foreach (BaronDef def in this.baronDefs.Values)
			{
				def.Save(writer);
			}
			foreach (DragonDef def in this.dragonDefs.Values)
			{
				def.Save(writer);
			}
			foreach (StructureDef def in this.structureDefs.Values)
			{
				def.Save(writer);
			}
			foreach (HeroDef def in this.heroDefs.Values)
			{
				def.Save(writer);
			}
			writer.WriteEndElement();
			writer.Flush();
			writer.Close();
		}
	}
	

	
	public string GetTableName ()
	{
		return "mapSheet_Config";
	}
	
	public string GetId()
	{
		return "mapSheet";
	}
	
	public IConfigData Clone()
	{
		// No need
		Debug.LogWarning("Tried to clone MapSheet, got a reference instead");
		return this;
	}
    /// <summary>
    /// Scans every spawn of every group in every wave and keeps the highest agent ordering.
    /// Starting at 0, an empty wave set yields agentOrder[0]; for orderings 2, 5 and 3 it returns
    /// agentOrder[5].
    /// </summary>
    public static AgentSheet getStrongestOpponent(WaveSet waveSet)
    {
        int strongestIndex = 0;
        foreach (Wave w in waveSet.waves)
        {
            foreach (WaveGroup g in w.groups)
            {
                foreach (SpawnDef s in g.spawns)
                {
                    AgentSheet sheet = Sheets.agentSheets[s.name];
                    if (sheet.ordering > strongestIndex)
                    {
                        strongestIndex = sheet.ordering;
                    }
                }
            }
        }
        return Sheets.agentOrder[strongestIndex];
    } 

    /// <summary>
    /// Linear scan returning the first dragon born on the given island in dictionary enumeration
    /// order, or null when none matches.
    /// </summary>
    public DragonDef getDragon(string islandName)
    {
        foreach (KeyValuePair<string, DragonDef> d in this.dragonDefs)
        {
            DragonDef def = d.Value;
            if (def != null && def.birthIslandName == islandName)
            {
                return def;
            }
        }
        return null;
    }

}
