/*
 * Carries sales synchronisation data as plain settable properties with no logic. It covers the
 * server-side sync state of a device, register shifts with their opening and closing cash float
 * and a list of cash adjustments, and receipts with an optional customer, lines, payments and
 * staff commissions. Shifts and receipts each carry the sending device's id and an int LocalId. A
 * refund receipt refers to the sale it refunds through RefundedLocalId and RefundedCode. Money is
 * decimal throughout, while percentages, quantities and the currency rate are float.
 */
using System;
using System.Collections.Generic;

namespace Pridabex.API.Common.SalesSync.DTO
{
    /// <summary>
    /// Sync state kept by the server: whether the device syncs and how far it got.
    /// </summary>
    public class SalesSyncInfo
    {
        public bool Enabled { get; set; }
        /// <summary>
        /// The sync marks are DateTimeOffset, not nullable, so a mark that was never set holds
        /// DateTimeOffset.MinValue rather than null.
        /// </summary>
        public DateTimeOffset ReceiptSyncAt { get; set; }
        public DateTimeOffset RegisterShiftSyncAt { get; set; }
        public DateTimeOffset LastestAt { get; set; }
    }

    public class Cashfloat
    {
        public DateTimeOffset RecordAt { get; set; }
        public decimal Amount { get; set; }
        public Guid StaffId { get; set; }
        public string StaffName { get; set; }
    }

    public class CashAdjustment
    {
        public DateTimeOffset CreatedAt { get; set; }
        public decimal Amount { get; set; }
        public int LocalId { get; set; }
        public int ConceptId { get; set; }
        public string ConceptDescription { get; set; }
        public Guid StaffId { get; set; }
        public string StaffName { get; set; }
    }

    public class RegisterShift
    {
        public Guid DeviceId { get; set; }
        public int LocalId { get; set; }
        /// <summary>
        /// Open, Close and Adjustments have no initializer, so each one stays null until the sender
        /// sets it. Readers must therefore allow for a missing close or a missing adjustment list.
        /// </summary>
        public Cashfloat Open { get; set; }
        public Cashfloat Close { get; set; }
        public List<CashAdjustment> Adjustments { get; set; }
    }

    public class ReceiptCustomer
    {
        public Guid CustomerId { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// Year and month only, as "yyyyMM".
        /// </summary>
        public string DateOfBirth { get; set; }
        public string PostalCode { get; set; }
        public string Origin { get; set; }
        public string Gender { get; set; }
    }

    public class ReceiptLine
    {
        public long ItemId { get; set; }
        public decimal Cost { get; set; }
        public decimal UnitPrice { get; set; }
        public string ItemType { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemCategory1 { get; set; }
        public string ItemCategory2 { get; set; }
        public string ItemCategory3 { get; set; }
        public Guid StaffID { get; set; }
        public string StaffName { get; set; }
        public float PrimaryStaffPercent { get; set; }
        /// <summary>
        /// This is nullable, unlike the required StaffID, so a line may carry no second staff
        /// member at all.
        /// </summary>
        public Guid? SecondaryStaffId { get; set; }
        public string SecondaryStaffName { get; set; }
        public float Discount { get; set; }
        /// <summary>
        /// Quantity is float, so a fractional amount such as 1.5 is accepted but is subject to
        /// float's binary rounding, while the line totals below stay decimal.
        /// </summary>
        public float Quantity { get; set; }
        public decimal TotalLine { get; set; }
        public decimal TotalLineTax { get; set; }
        public float TaxPercent { get; set; }
    }

    public class ReceiptPayment
    {
        public int PaymentTypeId { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountApplied { get; set; }
        public string Extra { get; set; }
        public string PaymentTypeName { get; set; }
        public string Currency { get; set; }
        public float CurrencyRate { get; set; }
    }

    public class ReceiptCommission
    {
        public Guid StaffID { get; set; }
        public string StaffName { get; set; }
        public decimal Amount { get; set; }
    }

    public class Receipt
    {
        public Guid DeviceId { get; set; }
        public int LocalId { get; set; }
        public string Code { get; set; }
        public ReceiptCustomer Customer { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset ClosedAt { get; set; }
        public Guid CreatedByStaffId { get; set; }
        public string CreatedByStaffName { get; set; }
        public decimal Total { get; set; }
        public decimal TotalTax { get; set; }
        public float GlobalDiscountPercent { get; set; }
        public List<ReceiptLine> Lines { get; set; }
        public List<ReceiptPayment> Payments { get; set; }
        public List<ReceiptCommission> StaffCommissions { get; set; }
        public bool IsRefund { get; set; }
        /// <summary>
        /// This is a plain int, so a receipt that is not a refund still holds 0 here unless the
        /// sender sets another value; check IsRefund before reading it.
        /// </summary>
        public int RefundedLocalId { get; set; }
        public string RefundedCode { get; set; }
    }
}
