/*
 * Tags a scene object with which of three parquet pattern kinds it holds.
 */
using UnityEngine;

public enum PinhuaType
{
    monomer,        //单体拼花
    oneBodaxian,    //ph01 一条波导线
    twoBodaxian     //ph02 两条波导线
}

public class PinhuaTypeObject : MonoBehaviour
{
    public PinhuaType Type;
}
