using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// Order record. Every field, including the amount and the time, is stored as text exactly as
/// received. ToString returns OrderId.
/// </summary>
public struct OrderData
{
    /// <summary>
    /// 订单ID
    /// </summary>
    public string OrderId;
    /// <summary>
    /// 订单编号
    /// </summary>
    public string OrderNumber;
    /// <summary>
    /// 下单时间
    /// </summary>
    public string OrderTime;
    /// <summary>
    /// 订单金额
    /// </summary>
    public string OrderTotal;
    /// <summary>
    /// 支付方式
    /// </summary>
    public string OrderPay;
    /// <summary>
    /// 订单状态
    /// </summary>
    public string OrderState;
    /// <summary>
    /// 配送方式
    /// </summary>
    public string OrderWay;
    /// <summary>
    /// 订单备注
    /// </summary>
    public string OrderNote;
    /// <summary>
    /// 宝贝小图
    /// </summary>
    public string OrderMinImage;
    /// <summary>
    /// 宝贝大图
    /// </summary>
    public string OrderBigImage;
    /// <summary>
    /// 客户姓名
    /// </summary>
    public string CustomerName;
    /// <summary>
    /// 客户电话
    /// </summary>
    public string CustomerPhone;
    /// <summary>
    /// 客户收货地址
    /// </summary>
    public string CustomerAddress;
    /// <summary>
    /// Parameters are assigned in field order: id, number, time, amount, payment, state, delivery,
    /// note, images, then the customer's name, phone and address.
    /// </summary>
    public OrderData(string _id, string _number, string _time, string _total, string _pay, string _state, string _way, string _note, string _minimage, string _bigimage, string _cname, string _cphone, string _caddress)
    {
        OrderId = _id;
        OrderNumber = _number;
        OrderTime = _time;
        OrderTotal = _total;
        OrderPay = _pay;
        OrderState = _state;
        OrderWay = _way;
        OrderNote = _note;
        OrderMinImage = _minimage;
        OrderBigImage = _bigimage;
        CustomerName = _cname;
        CustomerPhone = _cphone;
        CustomerAddress = _caddress;
    }

    public override string ToString()
    {
        return OrderId;
    }
}
