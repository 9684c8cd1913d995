/*
 * Prism module that registers the gear design view with its view model for region navigation and
 * registers GearGeometryService with the container; it does nothing once initialized.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Controls;

using CatiaAider.Domain.CatiaModel;
using CatiaInterop.Shared;

using Prism.Ioc;
using Prism.Modularity;

using CatiaAider.Modules.GearDesignModule.Views;
using CatiaAider.Modules.GearDesignModule.ViewModels;
using CatiaAider.Modules.GearDesignModule.Services;

namespace CatiaAider.Modules.GearDesignModule;

public class GearDesignModuleProfile : IModule
{

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterForNavigation<GearDesignView, GearDesignViewModel>();
        // Plain Register yields a new instance per resolve, which suits a service holding no
        // instance state.
        containerRegistry.Register<GearGeometryService>();

    }
}
