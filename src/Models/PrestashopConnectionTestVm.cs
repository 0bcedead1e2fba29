/*
 * Input and result shapes for a shop connection test. The input holds the shop URL and API key;
 * the result carries a success flag, message, API URL, shop name and version, and one row per
 * webservice resource saying which HTTP methods are allowed.
 */
using System.Collections.Generic;
using RalteVex.Prestashop.Services;

namespace RalteVex.Prestashop.Models
{
    public class PrestashopConnectionTestIm
    {
        public string ShopUrl { get; set; }
        public string ApiKey { get; set; }
    }

    public class PrestashopConnectionTestVm
    {
        public bool Success { get; set; }
        public string Message { get; set; } = "";
        public string ApiUrl { get; set; } = "";
        public string ShopName { get; set; }
        public string PrestashopVersion { get; set; }
        public List<PrestashopConnectionTestResourceVm> Resources { get; set; } = new();
    }

    public class PrestashopConnectionTestResourceVm
    {
        public string Name { get; set; } = "";
        public bool Get { get; set; }
        public bool Post { get; set; }
        public bool Put { get; set; }
        public bool Patch { get; set; }
        public bool Delete { get; set; }

        public PrestashopConnectionTestResourceVm()
        {
        }

        /// <summary>
        /// Copies the name and the five method flags one to one from a PrestashopApiResourceAccess;
        /// x is read directly, so it must not be null.
        /// </summary>
        public PrestashopConnectionTestResourceVm(PrestashopApiResourceAccess x)
        {
            Name = x.Name;
            Get = x.Get;
            Post = x.Post;
            Put = x.Put;
            Patch = x.Patch;
            Delete = x.Delete;
        }
    }
}
