/*
 * Holds one customer's id, name, phone and address as strings. ToString returns only Id, so string
 * formatting or list display of a record shows its id.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public struct CustomerData
{
    public string Id;

    public string CustomerName;

    public string CustomerPhone;

    public string CustomerAddress;

    public CustomerData(string _id, string _customername, string _customerphone, string _customeraddress)
    {
        Id = _id;
        CustomerName = _customername;
        CustomerPhone = _customerphone;
        CustomerAddress = _customeraddress;
    }

    public override string ToString()
    {
        return Id;
    }
}
