/*
 * Gives callers a working copy of a test parameters object that they can edit and later commit or
 * discard. The constructor builds an AutoMapper configuration for the object's runtime type and
 * creates a new instance of that type through the activator. It then copies the original into that
 * instance. AcceptChanges copies the working copy onto the original, and RejectChanges copies the
 * original back onto the working copy.
 */
using System;
using Elvotix.Environment.TestTool.Application.Common;
using Elvotix.Environment.TestTool.Application.Parameters;
using Elvotix.Environment.TestTool.Domain;
using AutoMapper;

namespace Elvotix.Environment.TestTool.Infrastructure.Parameters
{
    public class TestParametersChangeTracker : ITestParametersChangeTracker
    {
        private readonly ITestParameters _originalTestParameters;
        private readonly IMapper         _mapper;

        public TestParametersChangeTracker(ITestParameters parameters, IActivator activator)
        {
            _originalTestParameters = parameters ?? throw new ArgumentNullException(nameof(parameters));

            // The runtime type is used, not ITestParameters, so the map covers the concrete type's
            // properties.
            var parametersType = parameters.GetType();
            _mapper = CreateMapperConfiguration(parametersType).CreateMapper();

            // The copy is created through the container, so its constructor arguments are resolved
            // from services. The type must therefore be constructible by ActivatorUtilities.
            var testParameters = (ITestParameters) activator.CreateInstance(parametersType);

            // Mapping into an existing object fills in the instance created above, and the tracker
            // then exposes that instance as TestParameters.
            TestParameters = _mapper.Map(_originalTestParameters, testParameters);
        }

        public ITestParameters TestParameters { get; }

        public void AcceptChanges()
        {
            // Mapping onto the original updates it in place, so every holder of that object sees
            // the accepted values.
            _mapper.Map(TestParameters, _originalTestParameters);
        }

        public void RejectChanges()
        {
            // Overwrites the edits with the original values while keeping the same TestParameters
            // instance.
            _mapper.Map(_originalTestParameters, TestParameters);
        }

        private static MapperConfiguration CreateMapperConfiguration(Type type)
        {
            return new MapperConfiguration(cfg =>
            {
                // Maps the type onto itself, with each public property mapped from the property of
                // the same name.
                var map = cfg.CreateMap(type, type);
                var properties = type.GetProperties();

                foreach (var property in properties)
                {
                    map.ForMember(property.Name, expression => expression.MapFrom(property.Name));

                    // Property types that implement ITestParameters get their own self-map, so
                    // those nested objects are mapped member by member instead of being carried
                    // over as the same reference.
                    if (typeof(ITestParameters).IsAssignableFrom(property.PropertyType))
                    {
                        cfg.CreateMap(property.PropertyType, property.PropertyType);
                    }
                }
            });
        }
    }
}
