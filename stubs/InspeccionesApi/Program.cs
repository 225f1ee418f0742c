// Stand-in for the remote inspections server that Service/ApiService.cs calls: program entry point.
using InspeccionesApi;

Servidor.Crear(args).Run();
