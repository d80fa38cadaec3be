using System.Web;
