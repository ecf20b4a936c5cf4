/*
 * Wraps the callback that receives a new billing customer; AddCompanyBillViewModel gets it as
 * navigation data.
 */
using Pridabex.API.Common.Store.DTO;
using System;

namespace Pridabex.Services.Client.ViewModel.Store
{
    public class AddCompanyBill
    {
        Action<CustomerData> _callBack;

        public AddCompanyBill(Action<CustomerData> action) 
        {
            _callBack = action;
        }
        public void ExecuteCallBack(CustomerData newCompany)
        {
            // A null callback is skipped.
            _callBack?.Invoke(newCompany);
        }
    }
}
