/*
 * Fetches product lists from the store catalog API through three GetProductsAsync overloads: with
 * no argument it returns plain Product items, while the company and the country-and-postal-code
 * overloads return ProductTax items.
 */
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
	internal class CatalogService : PersonBaseService, ICatalog
	{
		public CatalogService(IRequestProvider req) : base(req)
		{
			BasePath = "store/v1/catalog";
		}

		public async Task<IList<Product>> GetProductsAsync()
		{
			string url = BuildUri($"/products");

			return await RequestProvider.GetAsync<IList<Product>>(url).ConfigureAwait(false);
		}

		public async Task<IList<ProductTax>> GetProductsAsync(Guid companyId)
		{
			// A Guid interpolates in its default hyphenated form, so the segment is /products/
			// followed by the 36-character id.
			string url = BuildUri($"/products/{companyId}");

			return await RequestProvider.GetAsync<IList<ProductTax>>(url).ConfigureAwait(false);
		}

		public async Task<IList<ProductTax>> GetProductsAsync(string countryCode, string postalCode)
		{
			// Both values are concatenated as given, e.g. "DE" and "10115" give
			// "/products/DE/10115".
			string url = BuildUri($"/products/" + countryCode + "/" + postalCode);

			return await RequestProvider.GetAsync<IList<ProductTax>>(url).ConfigureAwait(false);
		}
	}
}
