// Stand-in for the MyCard payment SDK: a payment answers unpaid unless a test makes it pay.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace MyCardSDK
{
    /// <summary>
    /// StartPay answers on the next loop step with the JSON of the SDK result (ReturnCode,
    /// ReturnMsg, PayResult, ...): PayResult "0" (not paid) unless a test called
    /// SetTestPaymentsPay(true), then "3" (paid).
    /// </summary>
    public static class MyCardPayment
    {
        private static bool paymentsPay;
        private static int tradeCount;

        public static void SetTestPaymentsPay(bool pay)
        {
            paymentsPay = pay;
        }

        public static void StartPay(string authCode, Action<string> onResult)
        {
            EngineLoop.Post(() =>
            {
                Dictionary<string, string> result = new Dictionary<string, string>
                {
                    { "ReturnCode", "1" },
                    { "ReturnMsg", "payment not completed" },
                    { "PayResult", "0" },
                    { "FacTradeSeq", string.Empty },
                    { "PaymentType", string.Empty },
                    { "Amount", string.Empty },
                    { "Currency", string.Empty },
                    { "MyCardTradeNo", string.Empty },
                    { "MyCardType", string.Empty },
                    { "PromoCode", string.Empty },
                    { "SerialId", string.Empty },
                };

                if (string.IsNullOrEmpty(authCode))
                {
                    result["ReturnCode"] = "0";
                    result["ReturnMsg"] = "missing auth code";
                }
                else if (paymentsPay)
                {
                    tradeCount++;
                    result["ReturnMsg"] = "payment completed";
                    result["PayResult"] = "3";
                    result["MyCardTradeNo"] = "MC-LOCAL-" + tradeCount;
                }

                onResult?.Invoke(JsonSerializer.Serialize(result));
            });
        }
    }
}
