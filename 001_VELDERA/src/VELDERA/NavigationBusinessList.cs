/*
 * Data contracts for navigation responses. NavigationBusinessList nests businesses, and each
 * business holds an activity with its floor maps. NavigationStoreInfo describes one anchor with
 * its activities, axis values, store, floor and map id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace VELDERA
{
    /// <summary>
    /// Delivered to the callback of LayoutInterface.GetNavigationBizAndActList; carries the
    /// algorithm service URL and the store list.
    /// </summary>
    [DataContract]
    public class NavigationBusinessList
    {
        //算法服务URL
        [DataMember]
        public string algorithmUrl;

        //门店列表
        [DataMember]
        public List<NavigationMapBusiness> businesses;
    }

    /// <summary>
    /// Distance and logo link arrive as strings, so any numeric use of the distance needs parsing
    /// by the caller.
    /// </summary>
    [DataContract]
    public class NavigationMapBusiness
    {
        //门店或区域ID
        [DataMember]
        public string businessId;

        //门店或区域名称
        [DataMember]
        public string businessName;
 
        //门店或区域描述
        [DataMember]
        public string businessDesc;

        //门店或区域距离
        [DataMember]
        public string businessDistance;

        //门店或区域logo链接
        [DataMember]
        public string businessLogoLink;

        //门店的新建房间信息
        [DataMember]
        public NavigationActivity activity;
    }

    [DataContract]
    public class NavigationActivity
    {

        //房间ID
        [DataMember]
        public string activityId;

        //房间名称
        [DataMember]
        public string activityName;

        //房间的地图信息
        [DataMember]
        public List<NavigationFloors> floors;
    }

    /// <summary>
    /// Floor numbers are kept as strings rather than integers.
    /// </summary>
    [DataContract]
    public class NavigationFloors
    {

        //地图ID
        [DataMember]
        public string mapId;

        //地图层数
        [DataMember]
        public string floor;

        //地图URL
        [DataMember]
        public string mapUrl;
    }


    /// <summary>
    /// A list of these is delivered to the callback of LayoutInterface.GetBusinessResourceByMapId.
    /// </summary>
    [DataContract]
    public class NavigationStoreInfo
    {
        //房间列表
        [DataMember]
        public List<TORTAVIAActivity> activities;

        //x轴
        [DataMember]
        public string axisX;

        //y轴
        [DataMember]
        public string axisY;

        //当前房间对应门店信息和房间信息
        [DataMember]
        public SingleStroeInfo business;

        //层数
        [DataMember]
        public string floor;

        //地图ID
        [DataMember]
        public string mapId;
    }

    [DataContract]
    public class SingleStroeInfo
    {
        //商铺ID
        [DataMember]
        public string businessId;

        //商铺名称
        [DataMember]
        public string businessName;

        /// <summary>
        /// Latitude and longitude are strings here, unlike RealPosition, which sends them as
        /// floats.
        /// </summary>
        [DataMember]
        public string latitude;

        [DataMember]
        public string longitude;
    }

    /// <summary>
    /// Start and end times are kept as strings, with no parsing in these types.
    /// </summary>
    [DataContract]
    public class TORTAVIAActivity
    {
        //房间ID
        [DataMember]
        public string activityId;

        //房间名称
        [DataMember]
        public string activityName;

        //房间类型
        [DataMember]
        public string activityType;

        //结束时间
        [DataMember]
        public string endTime;

        //开始时间
        [DataMember]
        public string startTime;
    }
}
