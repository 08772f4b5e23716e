/*
 * Configures the static AutoMapper instance with one profile that maps status results both ways
 * between GetStatusResultDto and StatusResponseItem.
 */
using AutoMapper;
using IxreNex.SATWebServices.Entities.Status;
using IxreNex.SATWS.CfdiDownload.Models;

namespace IxreNex.SATWebServices.Config
{
    public class MapConfig
    {
        public static void Initialize()
        {
            // Resetting first lets this method run more than once without the static mapper
            // throwing.
            Mapper.Reset();
            Mapper.Initialize(cfg => cfg.AddProfile<AutoMapperProfile>());
        }
    }


    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            CreateMap<GetStatusResultDto, StatusResponseItem>();
            CreateMap<StatusResponseItem,GetStatusResultDto>();
        }
    }
}
