/*
 * Keeps a table of integer control items keyed by address, each clamped to its own range. The item
 * at address 30 is linked to a ServoController's GoalValue: writes push to the servo and reads
 * pull from it. The lookup table is built lazily from items on first use.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CtrlItem
{
	public int address;
	public string name;
	public int initValue;
	public int minValue;
	public int maxValue;
	/// <summary>
	/// Private, so Unity does not serialize it; items set in the inspector hold 0 until Reset or a
	/// write.
	/// </summary>
	private int _value;
	
	public CtrlItem(int addr, string name, int init, int min, int max)
	{
		this.address = addr;
		this.name = name;
		this.initValue = init;
		this.minValue = min;
		this.maxValue = max;
		this.Reset();
	}
	
    public void Reset()
    {
        _value = initValue;
    }
    
	public int Value
	{
		get{return _value;}
		// Clamps to [minValue, maxValue]: 2000 with range 0..1023 stores 1023. Reset assigns
		// initValue without clamping.
		set{_value = Mathf.Clamp(value, minValue, maxValue);}
	}
}

public class CtrlTable : MonoBehaviour{
	public ServoController servo;
    [SerializeField]
    public CtrlItem[] items;
    private Hashtable _hashTable;

    void Awake () {
    }
    // Use this for initialization
    void Start () {
    }
    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Call again after changing items; a duplicate address makes Hashtable.Add throw.
    /// </summary>
    public void RefreshTable()
    {
        if(_hashTable == null)
        {
            _hashTable = new Hashtable();
        }
        _hashTable.Clear();
        foreach(CtrlItem item in items)
        {
            _hashTable.Add(item.address, item);
        }
	}
	public CtrlItem GetItem(int address){
		if(_hashTable == null){
			RefreshTable();
		}
		// An unknown address gives null here and makes WriteItemValue and ReadItemValue throw.
		return (CtrlItem)_hashTable[address];
	}
	public void WriteItemValue(int address, int value){
		if(_hashTable == null){
			RefreshTable();
		}
		CtrlItem item = (CtrlItem)_hashTable[address];
		item.Value = value;
		switch(item.address){
		case 28:
			break;
		case 30:
			if(servo != null){
				servo.GoalValue = item.Value;
			}
			break;
		case 32:
			break;
		default:
			break;
		}
	}
	public int ReadItemValue(int address){
		if(_hashTable == null){
			RefreshTable();
		}
		CtrlItem item = (CtrlItem)_hashTable[address];
		switch(item.address){
		case 28:
			break;
		case 30:
			if(servo != null){
				item.Value = servo.GoalValue;
			}
			break;
		case 32:
			break;
		default:
			break;
		}
		return item.Value;
	}
	public void RefreshEmulator(){
		if(servo != null){
			servo.Refresh();
		}
	}
}
