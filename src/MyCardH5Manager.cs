/*
 * Three plain property bags for payment results: a trade query with only a return code, an
 * auth-code reply, and an SDK payment result with trade numbers, amount, currency and payment
 * type. Every member is a string property, and the empty constructors leave each one null until a
 * caller sets it.
 */
using UnityEngine;
using System.Security.Cryptography;

#region 결제 시 Return Json Class
#endregion
public class TradeQueryResult
{
    public TradeQueryResult()
    {
    }

    #region 參數定義
    public string ReturnCode { get; set; }

    #endregion
}

public class GetAuthCodeResult
{
    public GetAuthCodeResult()
    {
    }
    #region 參數定義

    public string ReturnCode { get; set; }

    public string ReturnMsg { get; set; }

    public string AuthCode { get; set; }

    public string TradeSeq { get; set; }
    #endregion
}

public class SDKResult
{
    public SDKResult()
    {
    }
    #region 參數定義
    public string ReturnCode { get; set; }

    public string ReturnMsg { get; set; }

    public string PayResult { get; set; }

    public string FacTradeSeq { get; set; }

    public string PaymentType { get; set; }

    public string Amount { get; set; }

    public string Currency { get; set; }

    public string MyCardTradeNo { get; set; }

    public string MyCardType { get; set; }
    /// <summary>
    /// PromoCode and SerialId are also strings, so any number in them is kept as text.
    /// </summary>
    public string PromoCode { get; set; }
    public string SerialId { get; set; }
   

    #endregion  
}
