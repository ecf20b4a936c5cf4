using System;
using System.Collections.Generic;

namespace Pridabex.API.Common.Store.DTO
{
    public class Product
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string SKU { get; set; }
        public decimal UnitPrice { get; set; }
    }

    public class ProductTax : Product
    {
        public decimal TaxPercent { get; set; }
    }

    /// <summary>
    /// One payment method under two spellings: the store screen picks CreditCard (bank transfer)
    /// or PayPal, and the post-payment screen checks BANK_TRANSFERS and PAYPAL.
    /// </summary>
    public enum PaymentMethod
    {
        Undefined,
        CreditCard,
        PayPal,
        BANK_TRANSFERS = CreditCard,
        PAYPAL = PayPal
    }

    public enum OrderStatus
    {
        PENDING,
        PAID
    }

    public class CustomerData
    {
        public Guid CompanyId { get; set; }
        public string BusinessId { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string CountryCode { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }

    public class OrderLine
    {
        public string ProductName { get; set; }
        public string ProductSKU { get; set; }
        public double Quantity { get; set; }
        public decimal UnitPrice { get; set; }
    }

    public class Order
    {
        public string OrderNumber { get; set; }
        public List<OrderLine> Lines { get; set; }
        public decimal TaxPercent { get; set; }
        public CustomerData Customer { get; set; }
        public CustomerData BillTo { get; set; }
        public decimal BaseAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal Total { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
    }

    /// <summary>
    /// Reply to adding or querying an order. PaymentGatewayUrl is empty when the payment needs no
    /// web page, as with a bank transfer.
    /// </summary>
    public class OrderInfo
    {
        public string OrderNumber { get; set; }
        public string PaymentGatewayUrl { get; set; }
        public OrderStatus Status { get; set; }
    }

    public class OrderHistory
    {
        public string OrderNumber { get; set; }
        public DateTime Date { get; set; }
        public decimal Total { get; set; }
        public OrderStatus Status { get; set; }
    }
}
