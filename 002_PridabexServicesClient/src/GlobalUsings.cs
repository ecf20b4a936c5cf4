// Company, WorkPlace and Corporation are the organisation DTOs throughout the client.
global using Pridabex.API.Common.Organization.DTO;
